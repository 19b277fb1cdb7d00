/*
 * These tests call Module1's native-facing entry points and check that the managed ribbon state in
 * RibbonServices, RibbonServicesInternal and RibbonPopupServices changes to match, and that
 * managed state reaches the native side. Several tests put a RibbonPaletteSet into the static
 * RibbonServices.RibbonPaletteSet, which all tests share, so Dispose resets it after each one.
 * Strings and pointers that come back from native calls are compared as raw pointers or copied,
 * and then freed.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.Windows;
using Xunit;

public unsafe class RibbonTests : IDisposable
{
    /// <summary>
    /// Runs after every test, so a palette set installed by one test never makes the ribbon look
    /// present in the next.
    /// </summary>
    public void Dispose()
    {
        RibbonServices.RibbonPaletteSet = null;
    }

    /// <summary>
    /// Creates a hidden tab tagged with the given contextual set id and adds it to content, so that
    /// the show calls can find it by that id.
    /// </summary>
    private static RibbonTab ContextualTab(RibbonContent content, string tabSetId)
    {
        RibbonTab tab = new RibbonTab { Id = tabSetId + "Tab", ContextualTabSetId = tabSetId, IsVisible = false };
        content.ContextualTabs.Add(tab);
        return tab;
    }

    [Fact]
    public void TheHelpDataReachesNativeCodeAsItsOwnString()
    {
        RibbonServicesInternal.RibbonDynamicHelpData = "Ribbon help: Home tab";
        // The returned buffer is copied into a managed string for comparison and then released
        // with FreeMemory; once the help data is null, the getter returns a null pointer.
        char* help = Module1.acmgdGetRibbonDynamicHelpData();
        Assert.Equal("Ribbon help: Home tab", new string(help));
        Module1.FreeMemory(help);
        RibbonServicesInternal.RibbonDynamicHelpData = null;
        Assert.True(Module1.acmgdGetRibbonDynamicHelpData() == null);
    }

    [Fact]
    public void TheEditorTabsAreShownAndHidden()
    {
        RibbonContent content = new RibbonContent();
        RibbonServices.RibbonPaletteSet = new RibbonPaletteSet((IntPtr)0x1000) { RibbonContent = content };
        RibbonTab block = ContextualTab(content, RibbonServicesInternal.BlockEditorTabSetId);
        RibbonTab refEdit = ContextualTab(content, RibbonServicesInternal.RefEditTabSetId);
        RibbonTab table = ContextualTab(content, RibbonServicesInternal.TableTabSetId);
        RibbonTab text = ContextualTab(content, RibbonServicesInternal.MTextTabSetId);
        Module1.acmgdShowBlockEditorRibbonTab(1);
        Module1.acmgdShowTableRibbonTab(1);
        Assert.True(block.IsVisible && block.IsActive && table.IsVisible);
        Assert.False(refEdit.IsVisible || text.IsVisible);
        Module1.acmgdShowRefEditRibbonTab(1);
        Module1.acmgdShowMTextRibbonTab(1);
        Module1.acmgdShowBlockEditorRibbonTab(0);
        Assert.True(refEdit.IsVisible && text.IsVisible);
        Assert.False(block.IsVisible || block.IsActive);
        Module1.acmgdEnableRibbonForRender(1);
        Assert.True(RibbonServicesInternal.RenderMode);
        Module1.acmgdEnableRibbonForRender(0);
        Assert.False(RibbonServicesInternal.RenderMode);
    }

    [Fact]
    public void TabsMoveOnlyOnceThePaletteSetExists()
    {
        RibbonServices.RibbonPaletteSet = new RibbonPaletteSet((IntPtr)0x1000);
        // With a palette set present, the offset takes the value 9; once the set is removed,
        // RepositionRibbonTabs(7) leaves it at 9.
        Module1.MenuBrowserButtonUpdated(9);
        Assert.Equal(9, RibbonServicesInternal.TabOffset);
        RibbonServices.RibbonPaletteSet = null;
        Module1.RepositionRibbonTabs(7);
        Assert.Equal(9, RibbonServicesInternal.TabOffset);
    }

    [Fact]
    public void TheRibbonIsVisibleOnlyWithAVisiblePaletteSet()
    {
        // Without a set, the ribbon is not visible and the getter returns null; a set that exists
        // but is not Visible still gives 0; the getter returns the handle the set was built with.
        Assert.Equal(0, Module1.IsRibbonVisible());
        Assert.True(Module1.acedGetRibbonPaletteSet() == null);
        RibbonServices.RibbonPaletteSet = new RibbonPaletteSet((IntPtr)0x1000);
        Assert.Equal(0, Module1.IsRibbonVisible());
        Assert.True(Module1.acedGetRibbonPaletteSet() == (CAdUiPaletteSet*)0x1000);
        RibbonServices.RibbonPaletteSet.Visible = true;
        Assert.Equal(1, Module1.IsRibbonVisible());
    }

    [Fact]
    public void PopupEventsReachTheirListeners()
    {
        // Appending to one string records the order, so the opened handler must fire before the
        // closed one.
        string fired = "";
        EventHandler opened = (s, e) => fired += "opened ";
        EventHandler closed = (s, e) => fired += "closed";
        RibbonPopupServices.PopupOpened += opened;
        RibbonPopupServices.PopupClosed += closed;
        Module1.FirePopupOpenedEvent();
        Module1.FirePopupClosedEvent();
        RibbonPopupServices.PopupOpened -= opened;
        RibbonPopupServices.PopupClosed -= closed;
        Assert.Equal("opened closed", fired);
    }

    /// <summary>
    /// Cdecl matches the native caller; the delegate is kept alive with GC.KeepAlive until after
    /// the detach, because native code holds only its function pointer.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void PanelListener(int eventNumber, int value);

    [Fact]
    public void TheQPPanelsStateReachesItsNativeListener()
    {
        string heard = "";
        PanelListener listener = (eventNumber, value) => heard += eventNumber + ":" + value + " ";
        Module1.AttachPanelEvents(Module1.GetQPPanelEventService(), (void*)Marshal.GetFunctionPointerForDelegate(listener));
        Module1.OnQPPanelExpanded(null, EventArgs.Empty);
        Module1.OnQPPanelCollapsed(null, EventArgs.Empty);
        Module1.NotifyQPPanelMoved(Module1.GetQPPanelEventService());
        Module1.AttachPanelEvents(Module1.GetQPPanelEventService(), null);
        GC.KeepAlive(listener);
        Assert.Equal("1:1 1:0 2:0 ", heard);
    }

    [Fact]
    public void TheExtraHeightFollowsTheCaption()
    {
        // A caption of 20 gives 24, and a caption of -3 gives only 4, so the negative caption adds
        // nothing; the caption is reset to 0 so that the static value does not leak into other
        // tests.
        Module1.QPFrameCaptionHeight = 20.0;
        Assert.Equal(24.0, Module1.GetQPPanelExtraVLen());
        Module1.QPFrameCaptionHeight = -3.0;
        Assert.Equal(4.0, Module1.GetQPPanelExtraVLen());
        Module1.QPFrameCaptionHeight = 0.0;
    }
}
