using System;
using System.Windows;
using Autodesk.Windows;

internal partial class Module1
{
    /// <summary>
    /// The height of the QP panel frame's caption: the gap between the frame's height and the
    /// panel's, recorded by QPRibbonTabManager.OnQPFrameSizeChanged.
    /// </summary>
    internal static double QPFrameCaptionHeight;

    internal unsafe static QPPanelEventService* qpPanelEventServiceInstance;

    /// <summary>The module's one service, created with no listeners on first use.</summary>
    internal unsafe static QPPanelEventService* GetQPPanelEventService()
    {
        if (qpPanelEventServiceInstance == null)
        {
            QPPanelEventService* service = (QPPanelEventService*)AllocateBlock((ulong)sizeof(QPPanelEventService));
            if (service != null)
            {
                *service = default(QPPanelEventService);
            }
            qpPanelEventServiceInstance = service;
        }
        return qpPanelEventServiceInstance;
    }

    internal unsafe static void AttachPanelEvent1(QPPanelEventService* pThis, void* handler)
    {
        pThis->Event1 = handler;
    }

    internal unsafe static void AttachPanelEvent2(QPPanelEventService* pThis, void* handler)
    {
        pThis->Event2 = handler;
    }

    internal unsafe static void AttachPanelEvent3(QPPanelEventService* pThis, void* handler)
    {
        pThis->Event3 = handler;
    }

    internal unsafe static void AttachPanelEvent4(QPPanelEventService* pThis, void* handler)
    {
        pThis->Event4 = handler;
    }

    internal unsafe static void AttachPanelEvent5(QPPanelEventService* pThis, void* handler)
    {
        pThis->Event5 = handler;
    }

    internal unsafe static void AttachPanelEvent6(QPPanelEventService* pThis, void* handler)
    {
        pThis->Event6 = handler;
    }

    /// <summary>Tells the expanded state, 1 or 0, to the listener of event 1.</summary>
    internal unsafe static void SetQPPanelExpandedState(QPPanelEventService* service, int expanded)
    {
        RaisePanelEvent(service->Event1, 1, expanded);
    }

    /// <summary>Tells the listener of event 2 that the floating frame moved.</summary>
    internal unsafe static void NotifyQPPanelMoved(QPPanelEventService* service)
    {
        RaisePanelEvent(service->Event2, 2, 0);
    }

    internal unsafe static void RaisePanelEvent(void* listener, int eventNumber, int value)
    {
        if (listener != null)
        {
            ((delegate* unmanaged[Cdecl]<int, int, void>)listener)(eventNumber, value);
        }
    }

    /// <summary>
    /// Moves a frame position so that the panel's floating size stays on the display: the work
    /// area of a single monitor, or the whole virtual screen of several.
    /// </summary>
    internal unsafe static void VerifyForDisplayContraint(ref Point point, RibbonPanel panel)
    {
        double width;
        double height;
        GetFloatingPanelSize(panel, &width, &height);
        tagRECT area;
        if (GetSystemMetrics(80 /* SM_CMONITORS */) > 1)
        {
            area.left = GetSystemMetrics(76 /* SM_XVIRTUALSCREEN */);
            area.top = GetSystemMetrics(77 /* SM_YVIRTUALSCREEN */);
            area.right = area.left + GetSystemMetrics(78 /* SM_CXVIRTUALSCREEN */);
            area.bottom = area.top + GetSystemMetrics(79 /* SM_CYVIRTUALSCREEN */);
        }
        else
        {
            SystemParametersInfoW(0x30 /* SPI_GETWORKAREA */, 0, &area, 0);
        }
        point.X = Math.Max(area.left, Math.Min(point.X, area.right - width));
        point.Y = Math.Max(area.top, Math.Min(point.Y, area.bottom - height));
    }
}
