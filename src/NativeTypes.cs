using System.Runtime.InteropServices;

// Native types named by Module1's signatures. Most are opaque: the module only passes pointers to
// them. The handle boxes each hold one GCHandle as a 64-bit value.

[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct GcHandleBox { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct BalloonHandleBox { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct SettingsHandleBox { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct ExtractorHandleBox { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct TimerHandleBox { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct ToolTipHandleBox { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct ToolTipContentHandleBox { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct UriListHandleBox { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct UriListBox { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct ErrorTargetBox { }
// Holds the handle of the load-failure message first, read as an ErrorTargetBox.
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct LanguageSupport { }

// A host string; its layout is the host's (stubs/native/hoststubs.c here).
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct AcString { }
[StructLayout(LayoutKind.Sequential, Size = 40)] internal struct CStringArray { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CAcInfoBalloonManager { }
[StructLayout(LayoutKind.Sequential, Size = 1)] internal struct CAcImpInfoBalloonManager { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CAcToolTipService { }

/// <summary>The tooltip service: the native interface, then the boxes of its managed parts.</summary>
[StructLayout(LayoutKind.Sequential, Size = 56)]
internal struct CAcImpToolTipService
{
    public CAcToolTipService Base;
    public TimerHandleBox TimerManager;
    public ToolTipHandleBox ToolTip;
    public ToolTipContentHandleBox ToolTipContent;
    public UriListHandleBox UriList;
}

/// <summary>
/// The native listeners of the Quick Properties panel's six events, one per event. A listener is a
/// C function taking the event's number and its value; Event1 is told the expanded state (1 or 0)
/// and Event2 that the floating frame moved (value 0).
/// </summary>
internal unsafe struct QPPanelEventService
{
    public void* Event1;
    public void* Event2;
    public void* Event3;
    public void* Event4;
    public void* Event5;
    public void* Event6;
}

/// <summary>A plot property owns its name and value as native 2-byte strings.</summary>
internal unsafe struct AcDMMEPlotProperty
{
    public char* Name;
    public char* Value;
}

/// <summary>An XML attribute owns its name and value as native 2-byte strings.</summary>
internal unsafe struct AcDMMXMLAttribute
{
    public char* Name;
    public char* Value;
}

internal struct tagRECT
{
    public int left;
    public int top;
    public int right;
    public int bottom;
}

internal enum __enative_startup_state
{
    __uninitialized,
    __initializing,
    __initialized
}

internal struct Progress
{
    internal enum State
    {
        Zero
    }
}

internal struct AcValue
{
    internal enum DataType
    {
        Unknown
    }
}

internal struct NativeRecord { }
internal struct AtlStringBuffer { }
internal struct StdAfString { }
internal struct StdAiString { }
internal struct StdAuAllocator { }
internal struct StdAwRange { }
internal struct NativeCell { }
internal struct AcCmColor { }
internal struct AcRxClass { }
internal struct AcRxDictionary { }
internal struct AcDbObjectId { }
internal struct AcDbDatabase { }
internal struct AcDbHostApplicationServices { }
internal struct AcPropertyToolTipInfo { }
internal struct CAdUiPaletteSet { }
internal struct CMenu { }
internal struct HWND__ { }
internal struct HMENU__ { }
internal struct HINSTANCE__ { }
internal struct HBITMAP__ { }
internal struct resbuf { }
internal struct tagMENUITEMINFOW { }
internal struct _SYSTEMTIME { }
internal struct _OSVERSIONINFOW { }
internal struct _EXCEPTION_POINTERS { }
internal struct _s__ThrowInfo { }

namespace std
{
    internal struct exception { }
    internal struct _Nonscalar_ptr_iterator_tag { }
}

namespace ATL
{
    internal struct IAtlStringMgr { }
}

namespace Gdiplus
{
    internal struct Bitmap { }
    internal struct GpBitmap { }

    internal enum Status
    {
        Ok
    }
}
