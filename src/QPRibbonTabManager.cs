/*
 * Keeps shared static state for the ribbon tab that hosts the QP panel: fixed tab-set, tab and
 * panel identifiers, a panel title, the current tab, and the control and floating frame that
 * already carry handlers. Callers store the tab with SetQPTab before AddFrameEventHandlers or
 * OnQPFrameSizeChanged can find the panel by its alias. The frame handlers record the frame
 * position on a left-button press and, on the next mouse move, notify Module1 if that position
 * changed.
 */
using System;
using Autodesk.Windows;
using System.Windows;
using System.Windows.Input;

public class QPRibbonTabManager
{
    /// <summary>
    /// Sets the fixed identifiers and resets all tracking state to empty before any member is used.
    /// </summary>
    static QPRibbonTabManager()
    {
        mQPTabSetId = "ID_QPTabSet";
        mQPTabId = "ID_QPTab";
        mQPPanelAlias = "ID_QPPanel";
        mPanelTitle = "";
        mQPTab = null;
        mCtl = null;
        mHandler = null;
        mbDraging = false;
        mFrame = null;
    }

    public static string GetPanelTitle()
    {
        return mPanelTitle;
    }

    /// <summary>
    /// Copies a null-terminated character buffer into a managed string, so the pointer must be
    /// valid for the call.
    /// </summary>
    public static unsafe void SetPanelTitle(char* title)
    {
        mPanelTitle = new string(title);
    }

    public static RibbonTab GetQPTab()
    {
        return mQPTab;
    }

    public static void SetQPTab(RibbonTab tab)
    {
        mQPTab = tab;
    }

    /// <summary>
    /// While Module1.QPFrameCaptionHeight is zero, stores the gap between the frame's new height
    /// and the panel's expanded or floating height, e.g. frame 240 and panel 200 give 40.
    /// </summary>
    public static void OnQPFrameSizeChanged(Object sender, SizeChangedEventArgs e)
    {
        // Once a nonzero gap has been stored the handler does nothing, so the gap is measured only
        // from the first usable size change.
        if (Module1.QPFrameCaptionHeight == 0)
        {
            RibbonTab tab = GetQPTab();
            RibbonPanel panel = null;
            if (tab != null && tab.RibbonControl != null)
            {
                string alias = QPPanelAlias();
                panel = tab.RibbonControl.FindPanelByAlias(alias, false);
            }

            if (panel != null)
            {
                double height;
                if (panel.IsExpanded)
                    height = panel.ExpandedHeight;
                else
                    height = panel.FloatingHeight;
                // The height is truncated before the comparison, so a height below 1, such as 0.6,
                // leaves the stored gap at zero and a later resize tries again.
                if ((Int32)(height) > 0)
                {
                    Module1.QPFrameCaptionHeight = (e.NewSize.Height - height);
                }
            }
        }
    }

    public static unsafe void OnQPFrameMouseMove(Object obj, MouseEventArgs arg)
    {
        // The flag is set by OnQPFrameLBtnDown and cleared here, so at most one position check
        // follows each left-button press.
        if (mbDraging == true)
        {
            mbDraging = false;
            RibbonPanelFrame frame = (RibbonPanelFrame)obj;
            if (frame != null)
            {
                UInt32 x = (UInt32)frame.Left;
                // Positions are compared as truncated unsigned integers, so a move within one
                // unit, such as 100.2 to 100.8, counts as no move.
                if (mX != x || mY != (UInt32)frame.Top)
                {
                    QPPanelEventService* service = Module1.GetQPPanelEventService();
                    Module1.NotifyQPPanelMoved(service);
                }
            }
        }
    }

    public static void OnQPFrameLBtnDown(Object obj, MouseButtonEventArgs arg)
    {
        // Records the frame's position at the start of a possible drag for the comparison in
        // OnQPFrameMouseMove.
        mbDraging = true;
        RibbonPanelFrame frame = (RibbonPanelFrame)obj;
        if (frame != null)
        {
            mX = (UInt32)frame.Left;
            mY = (UInt32)frame.Top;
        }
    }

    public static void OnQPFrameLBtnUp(Object obj, MouseButtonEventArgs arg)
    {
        // Clearing the flag means a mouse move after release, with no new press, sends no
        // notification.
        mbDraging = false;
    }

    /// <summary>
    /// Attaches the frame handlers to the QP panel's floating frame, once per frame.
    /// </summary>
    public static void AddFrameEventHandlers()
    {
        RibbonTab tab = GetQPTab();
        RibbonPanel panel = tab?.RibbonControl?.FindPanelByAlias(QPPanelAlias(), false);
        RibbonPanelFrame frame = panel?.FloatingFrame;
        // Comparing with the remembered frame keeps repeated calls from subscribing the same
        // frame's handlers twice.
        if (frame != null && frame != mFrame)
        {
            frame.SizeChanged += OnQPFrameSizeChanged;
            frame.MouseMove += OnQPFrameMouseMove;
            frame.MouseLeftButtonDown += OnQPFrameLBtnDown;
            frame.MouseLeftButtonUp += OnQPFrameLBtnUp;
            frame.DockClick += Module1.OnQPFrameClickDock;
            mFrame = frame;
        }
    }

    /// <summary>
    /// Lets the ribbon control's context menu open the QP panel's menu, once per control.
    /// </summary>
    public static void AddRibbonEventHandlers(RibbonControl ctl)
    {
        if (ctl != mCtl)
        {
            // The lambda is built only once and reused, so the same delegate instance can later be
            // removed from the earlier control.
            if (mHandler == null)
            {
                mHandler = (sender, e) => Module1.OpenQPPanelContextMenu();
            }
            if (mCtl != null)
            {
                // Detaching from the previous control first means only the newest control opens
                // the panel menu.
                mCtl.RibbonContextMenuOpening -= mHandler;
            }
            ctl.RibbonContextMenuOpening += mHandler;
            mCtl = ctl;
        }
    }

    public static string QPTabSetId() { return mQPTabSetId; }
    public static string QPTabId() { return mQPTabId; }
    public static string QPPanelAlias() { return mQPPanelAlias; }

    /// <summary>
    /// The tab last passed to SetQPTab; every panel lookup in this class starts from it.
    /// </summary>
    private static RibbonTab mQPTab;
    private static RibbonControl mCtl;
    private static RibbonPanelFrame mFrame;
    private static RibbonControl.RibbonContextMenuEventHandler mHandler;

    private static Boolean mbDraging;
    private static UInt32 mX;
    private static UInt32 mY;

    private static string mQPTabSetId;
    private static string mQPTabId;
    private static string mQPPanelAlias;
    private static string mPanelTitle;
}
