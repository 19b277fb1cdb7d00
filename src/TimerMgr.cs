/*
 * Shows an AutoCAD tooltip after the system's initial tooltip delay, using a WinForms timer that
 * StartDelayShow arms and OnDelayTick stops just before showing the tooltip; Dispose stops both
 * timers, unhooks the tick handler and releases them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Controls;
using Autodesk.Windows;
using Autodesk.AutoCAD.Windows;

internal unsafe class TimerMgr : IDisposable
{
	public CAcImpToolTipService* m_pTipService;

	public Timer m_pCheckTimer;

	public Timer m_pDelayTimer;

	public HWND__* m_hWndTool;

	public Rectangle m_rcTool;

	public AcadToolTip m_pToolTip;

	public int m_x;
	public int m_y;

	public TimerMgr(CAcImpToolTipService* pTipService)
	{
		m_pTipService = pTipService;
		m_hWndTool = null;
		m_rcTool.Width = 0;
		m_rcTool.Height = 0;
	}

	private void StopTimers()
	{
		m_pCheckTimer?.Stop();
		m_pDelayTimer?.Stop();
	}

	/// <summary>
	/// Stops only the check timer, so a pending delayed show keeps running.
	/// </summary>
	public virtual void Stop()
	{
		m_pCheckTimer?.Stop();
	}


	/// <summary>
	/// The timer is created on first use and reused, and each call replaces the pending tooltip and
	/// position.
	/// </summary>
	public virtual void StartDelayShow(AcadToolTip pToolTip, int x, int y)
	{
		if(m_pDelayTimer == null)
		{
			m_pDelayTimer = new Timer();
		}

		var delay = System.Windows.Controls.ToolTipService.GetInitialShowDelay(Autodesk.Windows.ToolTipService.Setting);

		m_pDelayTimer.Interval = delay;

		EventHandler value = new EventHandler(this.OnDelayTick);
		// Removing before adding keeps a single Tick subscription across calls, since delegates
		// for the same method and instance compare equal.
		m_pDelayTimer.Tick -= value;
		m_pDelayTimer.Tick += value;

		m_pDelayTimer.Start();

		m_pToolTip = pToolTip;
		m_x = x;
		m_y = y;
    }

	public virtual void OnDelayTick(object sender, EventArgs e)
	{
		if (m_pToolTip != null)
		{
			// Checking Enabled keeps a tick that arrives after the timer stopped from showing the
			// tooltip, and stopping first makes it show once.
			if (m_pDelayTimer != null && m_pDelayTimer.Enabled)
			{
				m_pDelayTimer.Stop();
				m_pToolTip.Show();
			}
		}
	}

	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			StopTimers();
			if (m_pDelayTimer != null)
			{
				m_pDelayTimer.Tick -= new EventHandler(this.OnDelayTick);
			}
			m_pCheckTimer?.Dispose();
			m_pDelayTimer?.Dispose();
		}
	}

	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}
}
