// Stand-in for the host CAD program's ribbon: the control, its tabs and panels, the floating panel
// frame, the ribbon palette set with its content, and the ribbon, popup and tooltip services.
// Only what the module uses is here. The control and the frame are WPF elements as in the host;
// the other classes are plain, and where one holds a WPF object it keeps it in a field of type
// object, because a class with a field of a WPF type does not load where WPF is missing (Mono).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.Windows
{
    public class RibbonControl : UIElement
    {
        public delegate void RibbonContextMenuEventHandler(object sender, EventArgs e);

        /// <summary>Raised when the ribbon's context menu is asked for.</summary>
        public event RibbonContextMenuEventHandler RibbonContextMenuOpening;

        public RibbonControl()
        {
            Tabs.CollectionChanged += (sender, e) =>
            {
                foreach (RibbonTab tab in e.NewItems ?? new RibbonTab[0])
                {
                    tab.RibbonControl = this;
                }
            };
        }

        /// <summary>The tabs, contextual ones included; a tab added here knows its control.</summary>
        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();

        public IRibbonControlHostWindow HostWindow { get; set; }

        /// <summary>Finds a shown tab by its id.</summary>
        public RibbonTab FindTab(string id)
        {
            return Tabs.FirstOrDefault(tab => tab.IsVisible && tab.Id == id);
        }

        /// <summary>Finds a panel in the shown tabs, or in the active one only.</summary>
        public RibbonPanel FindPanelByAlias(string alias, bool activeTabOnly)
        {
            foreach (RibbonTab tab in Tabs)
            {
                RibbonPanel panel = tab.IsVisible && (tab.IsActive || !activeTabOnly) ? tab.FindPanelByAlias(alias) : null;
                if (panel != null)
                {
                    return panel;
                }
            }
            return null;
        }

        public void HideContextualTab(string id)
        {
            RibbonTab tab = FindTab(id);
            if (tab != null)
            {
                tab.IsVisible = false;
            }
        }

        public void OpenContextMenu()
        {
            RibbonContextMenuOpening?.Invoke(this, EventArgs.Empty);
        }
    }

    public interface IRibbonControlHostWindow
    {
        IntPtr WindowHandle { get; }
    }

    /// <summary>The native window that hosts a ribbon control.</summary>
    public class RibbonControlHostWindow : IRibbonControlHostWindow
    {
        public RibbonControlHostWindow(IntPtr windowHandle)
        {
            WindowHandle = windowHandle;
        }

        public IntPtr WindowHandle { get; }
    }

    public class RibbonTab
    {
        // A RibbonControl (WPF), kept as object.
        private object ribbonControl;

        public string Id { get; set; }
        public string Title { get; set; }
        public bool IsActive { get; set; }
        public bool ShowTitle { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        /// <summary>The contextual tab set the tab belongs to; null for a regular tab.</summary>
        public string ContextualTabSetId { get; set; }
        public List<RibbonPanel> Panels { get; } = new List<RibbonPanel>();

        public RibbonControl RibbonControl
        {
            get { return (RibbonControl)ribbonControl; }
            set { ribbonControl = value; }
        }

        public RibbonPanel FindPanelByAlias(string alias)
        {
            return Panels.Find(panel => panel.Source != null && panel.Source.Alias == alias);
        }
    }

    public class RibbonPanelSource
    {
        public string Alias { get; set; }
        public string Title { get; set; }
    }

    public class RibbonPanel
    {
        // A RibbonPanelFrame (WPF) and a Point (WPF), kept as object.
        private object floatingFrame;
        private object initialFloatingLocation;
        private bool isExpanded;

        public event EventHandler Floated;
        public event EventHandler Expanded;
        public event EventHandler Collapsed;

        public RibbonPanelSource Source { get; set; }
        public bool ExpandOnMouseOver { get; set; }
        public bool CanDock { get; set; } = true;
        public bool CanToggleOrientation { get; set; } = true;
        public double DockedHeight { get; set; }
        public double FloatingHeight { get; set; }
        public double ExpandedHeight { get; set; } = double.NaN;

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (isExpanded != value)
                {
                    isExpanded = value;
                    (value ? Expanded : Collapsed)?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public Point InitialFloatingLocation
        {
            get { return initialFloatingLocation == null ? default(Point) : (Point)initialFloatingLocation; }
            set { initialFloatingLocation = value; }
        }

        public RibbonPanelFrame FloatingFrame
        {
            get { return (RibbonPanelFrame)floatingFrame; }
        }

        /// <summary>Floating puts the panel in a new frame at its initial location; docking closes it.</summary>
        public bool IsFloating
        {
            get { return floatingFrame != null; }
            set
            {
                if (value == IsFloating)
                {
                    return;
                }
                if (value)
                {
                    RibbonPanelFrame frame = new RibbonPanelFrame(this) { Left = InitialFloatingLocation.X, Top = InitialFloatingLocation.Y };
                    floatingFrame = frame;
                    frame.Show();
                    Floated?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    FloatingFrame.Close();
                    floatingFrame = null;
                }
            }
        }
    }

    public class ClickEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    /// <summary>The window of a floating panel.</summary>
    public class RibbonPanelFrame : Window
    {
        public RibbonPanelFrame(RibbonPanel panel)
        {
            Panel = panel;
        }

        public event EventHandler<ClickEventArgs> DockClick;

        public RibbonPanel Panel { get; }

        /// <summary>The dock button: docks the panel unless a handler marks the click handled.</summary>
        public void ClickDock()
        {
            ClickEventArgs args = new ClickEventArgs();
            DockClick?.Invoke(this, args);
            if (!args.Handled && Panel.CanDock)
            {
                Panel.IsFloating = false;
            }
        }
    }

    public static class RibbonPopupServices
    {
        public static event EventHandler PopupOpened;
        public static event EventHandler PopupClosed;

        public static void FirePopupOpenedEvent(object popup)
        {
            PopupOpened?.Invoke(popup, EventArgs.Empty);
        }

        public static void FirePopupClosedEvent(object popup)
        {
            PopupClosed?.Invoke(popup, EventArgs.Empty);
        }
    }

    public static class ToolTipService
    {
        /// <summary>Carries the ribbon tooltips' WPF settings, such as the initial show delay.</summary>
        public static DependencyObject Setting { get; } = new DependencyObject();
    }

    /// <summary>The dialog that lists the dialogs the user chose to hide.</summary>
    public class HideableDialogSettingsDialog : Window
    {
        public HideableDialogSettingsDialog()
        {
            Title = "Hidden Message Settings";
        }
    }
}

namespace Autodesk.AutoCAD.Ribbon
{
    using Autodesk.Windows;

    public class RibbonPaletteSet : DisposableWrapper
    {
        // A RibbonControl (WPF), kept as object.
        private object ribbonControl;

        public RibbonPaletteSet(IntPtr unmanagedObject) : base(unmanagedObject, false)
        {
        }

        public bool Visible { get; set; }
        public RibbonContent RibbonContent { get; set; }

        public RibbonControl RibbonControl
        {
            get { return (RibbonControl)ribbonControl; }
            set { ribbonControl = value; }
        }
    }

    /// <summary>The ribbon's content: here, its contextual tabs.</summary>
    public class RibbonContent
    {
        public List<RibbonTab> ContextualTabs { get; } = new List<RibbonTab>();

        public RibbonTab FindContextualTab(string id)
        {
            return ContextualTabs.Find(tab => tab.Id == id);
        }
    }

    public static class RibbonServices
    {
        public static RibbonPaletteSet RibbonPaletteSet { get; set; }

        /// <summary>Creates the ribbon palette set, with its control and content, unless it exists.</summary>
        public static RibbonPaletteSet CreateRibbonPaletteSet()
        {
            if (RibbonPaletteSet == null)
            {
                RibbonPaletteSet = new RibbonPaletteSet(IntPtr.Zero) { RibbonControl = new RibbonControl(), RibbonContent = new RibbonContent() };
            }
            return RibbonPaletteSet;
        }
    }

    public static class RibbonServicesInternal
    {
        public const string BlockEditorTabSetId = "ID_BlockEditorTabSet";
        public const string RefEditTabSetId = "ID_RefEditTabSet";
        public const string TableTabSetId = "ID_TableTabSet";
        public const string MTextTabSetId = "ID_MTextTabSet";

        public static int TabOffset { get; private set; }
        public static bool RenderMode { get; private set; }
        public static string RibbonDynamicHelpData { get; set; }

        public static string GetRibbonDynamicHelpData()
        {
            return RibbonDynamicHelpData;
        }

        public static void RepositionTabs(int offset)
        {
            TabOffset = offset;
        }

        public static void EnableRibbonForRender(bool rendering)
        {
            RenderMode = rendering;
        }

        /// <summary>Shows or hides the contextual tabs of one set; showing may also activate them.</summary>
        public static void ShowContextualTabSet(string tabSetId, bool show, bool activate)
        {
            RibbonContent content = RibbonServices.RibbonPaletteSet?.RibbonContent;
            if (content == null)
            {
                return;
            }
            foreach (RibbonTab tab in content.ContextualTabs)
            {
                if (tab.ContextualTabSetId == tabSetId)
                {
                    tab.IsVisible = show;
                    tab.IsActive = show && (activate || tab.IsActive);
                }
            }
        }

        public static void ShowBlockEditorRibbonTab(bool show)
        {
            ShowContextualTabSet(BlockEditorTabSetId, show, show);
        }

        public static void ShowRefEditRibbonTab(bool show)
        {
            ShowContextualTabSet(RefEditTabSetId, show, show);
        }

        public static void ShowTableRibbonTab(bool show)
        {
            ShowContextualTabSet(TableTabSetId, show, show);
        }

        public static void ShowMTextRibbonTab(bool show)
        {
            ShowContextualTabSet(MTextTabSetId, show, show);
        }
    }
}
