/*
 * These tests check how Module1 copies the host's tooltip settings into CommandToolTipSetting and
 * shows help for AcadToolTip.Current. They also check how a CAcImpToolTipService is built in a raw
 * memory block and torn down, and how its TimerMgr schedules a delayed show. Each test sets and
 * clears the static state it uses.
 */
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;
using Xunit;

public unsafe class ToolTipTests
{
    [Fact]
    public void TheUsersSettingsApplyAsTheHostGivesThem()
    {
        // The flag arguments map in order onto the five settings: 1 reads as true, while the 2 for
        // ShowShortcut and the 0 read as false; 750 becomes ExtendedContentDelay.
        Module1.ApplyToolTipSettings(null, 1, 2, 0, 1, 1, 750);
        CommandToolTipSetting s = CommandToolTipSetting.Instance;
        Assert.Equal(new[] { true, false, false, true, true },
            new[] { s.ShowToolTip, s.ShowShortcut, s.ShowCLICommand, s.ShowUserTag, s.ShowExtendedContent });
        Assert.Equal(750, s.ExtendedContentDelay);
    }

    [Fact]
    public void OnlyACurrentToolTipShowsItsHelp()
    {
        AcadToolTip.Current = null;
        // The call returns 0 when there is no current tooltip, and 1 with exactly one help show
        // when there is one.
        Assert.Equal(0, Module1.ShowCurrentToolTip(null));
        AcadToolTip.Current = new AcadToolTip();
        Assert.Equal(1, Module1.ShowCurrentToolTip(null));
        Assert.Equal(1, AcadToolTip.Current.HelpShowCount);
        AcadToolTip.Current = null;
    }

    [Fact]
    public void WithoutWpfThereIsNoService()
    {
        // When IsNetfx30Installed reports false, the service getter returns null.
        Assert.False(Module1.IsNetfx30Installed());
        Assert.True(Module1.AcMgdGetToolTipService() == null);
    }

    [Fact]
    public void TheServiceHoldsItsOwnParts()
    {
        // The service is constructed in place in a 56-byte block; its timer manager points back at
        // the service, the tooltip's Content is the same object as the content handle, and the URI
        // list starts out empty.
        CAcImpToolTipService* service = Module1.ConstructToolTipService((CAcImpToolTipService*)Module1.AllocateBlock(56));
        Assert.True(Module1.GetTimerManager(&service->TimerManager).m_pTipService == service);
        CommandToolTip tip = Module1.GetCommandToolTip(&service->ToolTip);
        Assert.Same(Module1.GetToolTipContent(&service->ToolTipContent), tip.Content);
        Assert.Empty(Module1.GetUriList((UriListBox*)&service->UriList));
        // Each part handle is freed on its own, and afterward the URI list slot reads as zero.
        Module1.FreeTimerHandle(&service->TimerManager);
        Module1.FreeToolTipHandle(&service->ToolTip);
        Module1.FreeToolTipContentHandle(&service->ToolTipContent);
        Module1.FreeUriListHandle(&service->UriList);
        Assert.Equal(0L, *(long*)&service->UriList);
        // Releasing clears the static instance, and a second release with the instance already
        // null completes without error.
        Module1.toolTipServiceInstance = service;
        Module1.ReleaseToolTipHandle();
        Assert.True(Module1.toolTipServiceInstance == null);
        Module1.ReleaseToolTipHandle();
    }

    [Fact]
    public void ADelayedShowComesOnceAndNotAfterDispose()
    {
        AcadToolTip tip = new AcadToolTip();
        TimerMgr timers = new TimerMgr(null) { m_pToolTip = tip, m_pDelayTimer = new Timer(), m_pCheckTimer = new Timer() };
        timers.m_pDelayTimer.Start();
        timers.m_pCheckTimer.Start();
        timers.OnDelayTick(null, EventArgs.Empty);
        // A second tick does not show the tooltip again, so ShowCount stays at 1.
        timers.OnDelayTick(null, EventArgs.Empty);
        Assert.Equal(1, tip.ShowCount);
        timers.m_pDelayTimer.Start();
        // Stop halts only the check timer and leaves the restarted delay timer running.
        timers.Stop();
        Assert.False(timers.m_pCheckTimer.Enabled);
        Assert.True(timers.m_pDelayTimer.Enabled);
        int disposed = 0;
        timers.m_pDelayTimer.Disposed += (s, e) => disposed++;
        timers.m_pCheckTimer.Disposed += (s, e) => disposed++;
        // Dispose disposes both timers, which raises two Disposed events, and a later tick no
        // longer shows the tooltip.
        timers.Dispose();
        Assert.Equal(2, disposed);
        timers.OnDelayTick(null, EventArgs.Empty);
        Assert.Equal(1, tip.ShowCount);
    }
}
