/*
 * Bridges native AutoCAD host code to managed services: static functions that take raw native
 * pointers forward calls to managed APIs for info balloons, the macro recorder, the ribbon and its
 * floating quick-properties panel, command tooltips, and data-extraction objects. Native helper
 * objects are created lazily with AllocateBlock, released with delete, and cached in static
 * pointers such as balloonManagerInstance and toolTipServiceInstance. Managed objects reachable
 * from native memory live as GCHandle values in the first eight bytes of small box structs, which
 * paired Get, Set and Free helpers read, replace and clear. RunLanguageSupport counts each
 * initialized module, and OnAppExit or HandleLanguageError lowers that count again, running the
 * app-exit callback every time and OnLastModuleExit only when the count reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Windows;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.MacroRecorder;
using Autodesk.AutoCAD.PropertyInspector;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using AcadToolTip = Autodesk.AutoCAD.Windows.AcadToolTip;
using CommandToolTip = Autodesk.AutoCAD.Windows.CommandToolTip;
using CommandToolTipContent = Autodesk.AutoCAD.Windows.CommandToolTipContent;
using CommandToolTipSetting = Autodesk.AutoCAD.Windows.CommandToolTipSetting;
using Exception = System.Exception;
using InfoBalloonEventArgs = Autodesk.AutoCAD.Windows.InfoBalloonEventArgs;
using InfoBalloonManager = Autodesk.AutoCAD.Windows.InfoBalloonManager;

internal partial class Module1
{
    /// <summary>
    /// With FixedAddressValueType the runtime keeps this static at one address for its whole
    /// lifetime, so native code holding a pointer to it stays valid; ResetProgressStateCurrent is
    /// the only writer shown and sets it back to Progress.State.Zero.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress.State ProgressStateCurrent;

    /// <summary>
    /// Cleared by ResetPendingFlag; no other reader or writer appears in this class.
    /// </summary>
    [FixedAddressValueType]
    internal static bool ExitRequested;

    /// <summary>
    /// Second progress slot, cleared to Progress.State.Zero by ResetProgressStateSecondary.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress.State ProgressStateSecondary;

    /// <summary>
    /// Cleared to Progress.State.Zero by ResetProgressStateUpdate.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress.State ProgressStateUpdate;

    /// <summary>
    /// One-shot latch for OnAppExit: Interlocked.Exchange sets it to 1 and only the caller that saw
    /// 0 goes on, so app-exit work runs at most once until ResetExitFlag puts it back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int AppExitCallbackFlag;

    /// <summary>
    /// Gate for OnAppExit: while it is 0, OnAppExit returns before touching AppExitCallbackFlag or
    /// the module count; ResetExitCount sets it to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int AppExitEnabled;

    /// <summary>
    /// Cleared to Progress.State.Zero by ResetProgressStateFinal.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress.State ProgressStateFinal;

    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;

    [FixedAddressValueType]
    internal unsafe static void** __onexitbegin_app_domain;

    [FixedAddressValueType]
    internal unsafe static void** __onexitend_app_domain;

    [FixedAddressValueType]
    internal static BalloonHandleBox BalloonHandleBox;

    /// <summary>
    /// Every import from here on binds a native export by the exact EntryPoint string, so the C#
    /// method name plays no part in the binding. Each uses Cdecl, so the caller pops the arguments
    /// and the parameter list must match the native signature exactly. SetLastError makes the
    /// runtime save the Win32 error after each call, and SuppressUnmanagedCodeSecurity skips the
    /// per-call security stack walk.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__onexit", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool IsStringEmpty(AtlStringBuffer* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??1exception@std@@UAE@XZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void FreeException(std.exception* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??4exception@std@@QAEAAV01@ABV01@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.exception* ConcatException(std.exception* p0, std.exception* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?_Tidy@?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@AAEXXZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void DestroyAiString(StdAiString* p0);

    /// <summary>
    /// Used by acmgdGetRibbonDynamicHelpData; p1 is the destination capacity in characters,
    /// including room for the terminating null, not a byte count.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "wcscpy_s", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int wcscpy_s(char* p0, ulong p1, char* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?c_str@?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QBEPBDXZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern sbyte* GetAiBuffer(StdAiString* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?assign@?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAEAAV12@ABV12@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern StdAiString* AssignAi(StdAiString* p0, StdAiString* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcGraphics20.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?AdUiLoadImageFromResource@@YAPAVBitmap@Gdiplus@@PAUHINSTANCE__@@PB_WHH@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern Gdiplus.Bitmap* AdUiLoadImageFromResource(HINSTANCE__* p0, char* p1, int p2, int p3);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("SHLWAPI.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "PathFindFileNameW", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern char* PathFindFileNameW(char* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??4?$basic_stringstream@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAEAAV?$basic_istream@DU?$char_traits@D@std@@@1@ABV21@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeRecord* ConcatStringChars(NativeRecord* p0, char* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?InternalSetEventsPaused@CorrectionManager@@QAEXH@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void SetStringLength(AtlStringBuffer* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?BrowseForFolder@CAcUiFolderBrowser@@QAEPBD_W@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern char* GetStringBuffer(AtlStringBuffer* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?acedFindFile@@YAHPBDPADW4AcadFindFileHow@@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int acedFindFile(char* p0, char* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??4?$basic_stringstream@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAEAAV01@ABV01@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeRecord* CopyString(NativeRecord* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("SHLWAPI.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "PathFileExistsW", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int PathFileExistsW(char* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??4?$basic_stringstream@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAEAAV01@AAV12@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeRecord* AssignString(NativeRecord* p0, NativeRecord* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?GetInputString@CAcUiInputString@@QBEPBDXZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern char* GetStringChars(AtlStringBuffer* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("SHLWAPI.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "PathFindExtensionW", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern char* PathFindExtensionW(char* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?clear@?$basic_stringstream@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAEXH_N@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void ReleaseString(NativeRecord* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??4?$basic_stringstream@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAEAAV01@PBD@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeRecord* AssignStringChars(NativeRecord* p0, char* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?lfAsPtr@@YAPBYHAAVAcString@@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern char* GetAcStringChars(AcString* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?lfAsIsSet@@YA_NAAVAcString@@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern uint GetAcStringLength(AcString* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcGraphics20.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GdipCreateHBITMAPFromBitmap", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern Gdiplus.Status GdipCreateHBITMAPFromBitmap(Gdiplus.GpBitmap* p0, HBITMAP__** p1, uint p2);

    /// <summary>
    /// Releases blocks from AllocateRaw, the malloc import below; a block that
    /// acmgdGetRibbonDynamicHelpData hands out must come back through this pair and not through
    /// delete.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "free", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void FreeMemory(void* p0);

    /// <summary>
    /// malloc import; acmgdGetRibbonDynamicHelpData sizes its request in bytes, so a string of n
    /// characters needs (n + 1) * 2 bytes here.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "malloc", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* AllocateRaw(ulong p0);

    /// <summary>
    /// Counterpart of AllocateBlock: every block AllocateBlock creates in this class is freed
    /// through this import, either directly or through DeleteNative.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??3@YAXPAX@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void delete(void* p0);

    /// <summary>
    /// Allocation used for the lazily created native singletons and string arrays below; the
    /// requested sizes (1, 8, 40 and 56 bytes) are the raw object sizes the callers construct into.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??2@YAPAXI@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* AllocateBlock(ulong p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?assign@?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAEAAV12@ABV12@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeRecord* ConcatStrings(NativeRecord* p0, NativeRecord* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?AddLongArray@CAcUiInputString@@QAEAAV12@AAV12@J@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void SetArrayElement(CStringArray* p0, long p1, char* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?GetStringList@CAcUiInputString@@QAE?AV?$CArray@J@@XZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern CStringArray* InitStringArray(CStringArray* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?acdbHostApplicationServices@@YAPAVAcDbHostApplicationServices@@XZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern AcDbHostApplicationServices* acdbHostApplicationServices();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?acrxSysRegistry@@YAPAVAcRxDictionary@@XZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern AcRxDictionary* acrxSysRegistry();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?acrxClassDictionary@@YAPAVAcRxClass@@XZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern AcRxClass* GetRxClass();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?clear@?$basic_stringstream@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAEXXZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void ReleaseAf(StdAfString* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??0exception@std@@QAE@ABV01@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.exception* ConcatExceptionChars(std.exception* p0, sbyte** p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_invalid_parameter_noinfo", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public extern static void _invalid_parameter_noinfo();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?_Copy@?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@AAEXPBDI@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern StdAiString* AssignAiFromChars(StdAiString* p0, sbyte* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??0exception@std@@QAE@XZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern std.exception* CreateException(std.exception* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_CxxThrowException", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?acdbCurDwg@@YAPAVAcDbDatabase@@PAVAcDbObjectId@@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern AcDbDatabase* GetDatabaseFromId(AcDbObjectId* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxUnregisterExceptionObject", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxQueryExceptionSize", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public extern static int __CxxQueryExceptionSize();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxDetectRethrow", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int __CxxDetectRethrow(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxRegisterExceptionObject", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxExceptionFilter", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    /// <summary>
    /// IsRibbonCtlVisible calls this after IsWindow and treats any nonzero result as visible.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("USER32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "IsWindowVisible", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int IsWindowVisible(HWND__* p0);

    /// <summary>
    /// Checked first in IsRibbonCtlVisible so that a stale host handle counts as not visible
    /// instead of being queried further.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("USER32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "IsWindow", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int IsWindow(HWND__* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("USER32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "SystemParametersInfoW", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int SystemParametersInfoW(uint p0, uint p1, void* p2, uint p3);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("USER32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetSystemMetrics", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public extern static int GetSystemMetrics(int p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?Attach@CMenu@@QAEXPAUHMENU__@@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern CMenu* GetMenuFromHandle(HMENU__* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("USER32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetSubMenu", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern HMENU__* GetSubMenu(HMENU__* p0, int p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?TrackPopupMenu@CMenu@@QAEHIHHPBUtagRECT@@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int InsertMenuItem(CMenu* p0, uint p1, NativeRecord* p2, uint p3);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("USER32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetMenuItemInfoW", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int GetMenuItemInfoW(HMENU__* p0, uint p1, int p2, tagMENUITEMINFOW* p3);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("USER32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetMenuItemCount", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int GetMenuItemCount(HMENU__* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("USER32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "PostMessageW", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int PostMessageW(HWND__* p0, uint p1, ulong p2, long p3);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??0?$basic_stringstream@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAE@H@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int LoadStringResource(NativeRecord* p0, char* p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??0?$basic_stringstream@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAE@AAV01@H@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeRecord* CopyStringRange(NativeRecord* p0, NativeRecord* p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??0?$basic_stringstream@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAE@ABV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@1@H@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeRecord* CopyStringRangeCount(NativeRecord* p0, NativeRecord* p1, int p2, int p3);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?acedInputCancelled@@YA_NAAVAcadDocumentManager@acad@@PBD@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool IsEmptyAf(StdAfString* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?SetInputCancelVariable@CorrectionManager@@QAEXPBD0W4ECancelVariable@@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void ReplaceStringRange(AtlStringBuffer* p0, char* p1, int p2, char* p3, int p4);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??0?$basic_stringstream@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAE@W4_strstream_init_tag@@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern NativeRecord* InitStringWithManager(NativeRecord* p0, ATL.IAtlStringMgr* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??0?$StringT@DV?$StrTraitMFC@DV?$ChTraitsCRT@D@ATL@@@@@ATL@@QAE@PAVIAtlStringMgr@1@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern ATL.IAtlStringMgr* GetStringManager(NativeRecord* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("MFC80U.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AfxThrowInvalidArgException", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public extern static void AfxThrowInvalidArgException();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("MFC80U.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "AfxGetStringManager", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern ATL.IAtlStringMgr* AfxGetStringManager();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?Empty@?$StringT@DV?$StrTraitMFC@DV?$ChTraitsCRT@D@ATL@@@@@ATL@@QAEXXZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void ReleaseStringBuffer(AtlStringBuffer* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??0?$StringT@DV?$StrTraitMFC@DV?$ChTraitsCRT@D@ATL@@@@@ATL@@QAE@ABV01@PAVIAtlStringMgr@1@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern AtlStringBuffer* InitStringBuffer(AtlStringBuffer* p0, ATL.IAtlStringMgr* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("USER32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetWindowRect", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int GetWindowRect(HWND__* p0, tagRECT* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??0?$StringT@DV?$StrTraitMFC@DV?$ChTraitsCRT@D@ATL@@@@@ATL@@QAE@D@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int GetStringLengthH(AtlStringBuffer* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?acedGetRGB@@YAKH@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public extern static uint acedGetRGB(int p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?colorMethod@AcCmColor@@QBEGXZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern ushort GetColorIndex(AcCmColor* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?isByLayer@AcCmColor@@QBE_NXZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool IsColorDefault(AcCmColor* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?red@AcCmColor@@QBEEXZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern byte GetColorRed(AcCmColor* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?green@AcCmColor@@QBEEXZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern byte GetColorGreen(AcCmColor* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?blue@AcCmColor@@QBEEXZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern byte GetColorBlue(AcCmColor* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?isByColor@AcCmColor@@QBE_NXZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool HasColorName(AcCmColor* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?colorName@AcCmColor@@QBEPBDXZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern char* GetColorName(AcCmColor* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?getColor@AcBufValue@@QAE_NAAVAcCmColor@@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool GetValueColor(AcValue* p0, AcCmColor* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?setByACI@AcCmColor@@QAEXG@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void ResetColor(AcCmColor* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??4AcCmColor@@QAEAAV0@ABV0@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern AcCmColor* CloneColor(AcCmColor* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?getValue@AcBufValue@@QAE_NPAPAUresbuf@@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool GetValueResbuf(AcValue* p0, resbuf** p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?getDate@AcBufValue@@QAE_NPAU_SYSTEMTIME@@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool GetValueTime(AcValue* p0, _SYSTEMTIME* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?getPoint@AcBufValue@@QAE_NPAN00@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool GetValuePoint3d(AcValue* p0, double* p1, double* p2, double* p3);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?getPoint@AcBufValue@@QAE_NPAN0@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool GetValuePoint2d(AcValue* p0, double* p1, double* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?getId@AcBufValue@@QAE_NPAVAcDbObjectId@@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe static extern bool GetValueObjectId(AcValue* p0, AcDbObjectId* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?getString@AcBufValue@@QBEPBDXZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern char* GetValueString(AcValue* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?getInt16@AcBufValue@@QBEFXZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int GetValueInt(AcValue* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?getReal@AcBufValue@@QBENXZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern double GetValueDouble(AcValue* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?acedGetVar@@YAHPBDPAUresbuf@@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int acedGetVar(char* p0, resbuf* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?valueType@AcBufValue@@QBE?AW4AcBufValueType@@XZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern AcValue.DataType GetValueType(AcValue* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "GetVersionExW", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int GetVersionExW(_OSVERSIONINFOW* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??4AcBufValue@@QAEAAV0@ABV0@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern AcValue* AssignValue(AcValue* p0, AcValue* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??4?$basic_stringstream@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAEAAV01@ABV21@@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern StdAfString* AppendAf(StdAfString* p0, StdAfString* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "??4?$basic_stringstream@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QAEAAV01@PBD@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern StdAfString* AppendAfChars(StdAfString* p0, char* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("GDI32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "DeleteObject", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern int DeleteObject(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcp90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?str@?$basic_stringstream@DU?$char_traits@D@std@@V?$allocator@D@2@@std@@QBE?AV?$basic_string@DU?$char_traits@D@std@@V?$allocator@D@2@@2@XZ", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern char* GetAfChars(StdAfString* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("AcMgd180.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "?acedSetCurrentUCS@@YXAAU_FILETIME@@H@Z", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void ReleaseValue(AcValue* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe static extern void* _getFiberPtrId();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_amsg_exit", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public extern static void _amsg_exit(int p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public extern static void __security_init_cookie();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "Sleep", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public extern static void Sleep(uint p0);

    /// <summary>Raises the module's load failure with its message and the original exception.</summary>
    public static void ReportError(string message, Exception innerException)
    {
        // Always throws, so a caller such as RunLanguageSupport never continues past it;
        // innerException is null when the caught object was not a System.Exception.
        throw new ModuleLoadException(message, innerException);
    }

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90_clr0400.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__DestructExceptionObject", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public extern static void ReportMessage(string p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90_clr0400.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxCallUnwindDtor", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public extern static void ClearErrors();

    /// <summary>Raises the module's load failure keeping both the original and the cleanup failure.</summary>
    public static void ChainException(Exception innerException, Exception cleanupException)
    {
        // Keeps both failures on one ModuleLoadException; cleanupException is null when
        // HandleLanguageError caught a thrown object that is not a System.Exception.
        throw new ModuleLoadException("The C++ module failed to load and its cleanup failed.\n", innerException, cleanupException);
    }

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90_clr0400.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxSetTerminate", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public extern static void AttachHandler(EventHandler p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90_clr0400.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_cexit", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public extern static void _cexit();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90_clr0400.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__CxxFrameHandler", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe extern static int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "terminate", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public extern static void terminate();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_encode_pointer", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe extern static void* _encode_pointer(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "_decode_pointer", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe extern static void* _decode_pointer(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("msvcr90_clr0400.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "__encoded_null", SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    public unsafe extern static void* _encoded_null();

    /// <summary>
    /// Converts native AcString arguments into an InfoBalloonEventArgs and passes it to the managed
    /// InfoBalloonManager. pThis is never read, so only the other arguments affect the balloon. An
    /// empty or unparsable imageUri yields a balloon without an image instead of failing the call.
    /// </summary>
    internal unsafe static void ShowInfoBalloon(CAcImpInfoBalloonManager* pThis, AcString* messageId, AcString* appName, AcString* title, AcString* mainMessage, AcString* detailMessage, AcString* imageUri)
    {
        // Stays null unless imageUri is non-empty and parses as a URI.
        Uri uri = null;
        // A zero length means no image was supplied, so parsing is skipped and uri stays null.
        if (GetAcStringLength(imageUri) > 0u)
        {
            try
            {
                // RelativeOrAbsolute accepts both a bare relative path such as "icons/info.png"
                // and a full absolute URI; a malformed string throws UriFormatException, which is
                // caught below.
                uri = new Uri(new string(ToCharPointer(imageUri)), UriKind.RelativeOrAbsolute);
            }
            catch (Exception ex)
            {
                // In debug builds the assertion shows the parse error; in release builds
                // Debug.Assert compiles away, so a bad URI silently becomes null and the balloon
                // is still shown.
                Debug.Assert(false, ex.ToString());
                uri = null;
            }
        }
        // When no manager is available nothing is shown and nothing is reported back to the native
        // caller.
        InfoBalloonManager manager = InfoBalloonManager.GetManager();
        if (manager != null)
        {
            // Each AcString is copied into a new managed string through its character pointer; new
            // string(char*) reads up to the first null character, so the native strings must be
            // null-terminated when this runs.
            manager.ShowInfoBalloon(new InfoBalloonEventArgs(new string(GetAcStringChars(messageId)), new string(GetAcStringChars(appName)),
                new string(GetAcStringChars(title)), new string(GetAcStringChars(mainMessage)), new string(GetAcStringChars(detailMessage)), uri));
        }
    }

    /// <summary>
    /// XAML variant of ShowInfoBalloon: the fragment goes to the four-string InfoBalloonEventArgs
    /// constructor, so no detail message or image URI is involved, and pThis is again unused.
    /// </summary>
    internal unsafe static void ShowXamlInfoBalloon(CAcImpInfoBalloonManager* pThis, AcString* messageId, AcString* appName, AcString* title, AcString* xamlFragment)
    {
        InfoBalloonManager manager = InfoBalloonManager.GetManager();
        if (manager != null)
        {
            manager.ShowInfoBalloon(new InfoBalloonEventArgs(new string(GetAcStringChars(messageId)), new string(GetAcStringChars(appName)),
                new string(GetAcStringChars(title)), new string(GetAcStringChars(xamlFragment))));
        }
    }

    /// <summary>
    /// Returns the same pointer as GetAcStringChars; ShowInfoBalloon copies it into a managed
    /// string right away instead of keeping the pointer.
    /// </summary>
    internal unsafe static char* ToCharPointer(AcString* str)
    {
        return GetAcStringChars(str);
    }

    /// <summary>
    /// Lazily creates the shared native balloon manager: an 8-byte object whose first pointer-sized
    /// slot holds a separate 1-byte block. ShowBalloon and ShowXamlBalloon read that slot and stop
    /// when it is null; ShowInfoBalloon ignores the pointer it receives, so the block serves only
    /// as a non-null marker.
    /// </summary>
    internal unsafe static CAcInfoBalloonManager* GetBalloonManagerPointer()
    {
        if (balloonManagerInstance == null)
        {
            // A null result from AllocateBlock skips construction and leaves result null;
            // balloonManagerInstance then stays null and the next call tries to allocate again.
            CAcInfoBalloonManager* ptr = (CAcInfoBalloonManager*)AllocateBlock(8uL);
            // flag turns true only after the whole try body finishes. If anything in between
            // throws, the finally block sees false and deletes the half-built object, so it does
            // not leak while the exception propagates.
            bool flag = false;
            CAcInfoBalloonManager* result;
            try
            {
                if (ptr != null)
                {
                    *(void**)ptr = AllocateBlock(1uL);
                    result = ptr;
                }
                else
                {
                    result = null;
                }
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    delete(ptr);
                }
            }
            // Cached for every later call; ReleaseBalloonManager clears the inner slot but leaves
            // this cached pointer set, so later ShowBalloon calls through it do nothing.
            balloonManagerInstance = result;
        }
        return balloonManagerInstance;
    }

    /// <summary>
    /// Stores a fresh 1-byte block in the object's first slot without looking at what was there, so
    /// pThis must be uninitialized or already released through ReleaseBalloonManager, or the
    /// earlier block is lost.
    /// </summary>
    internal unsafe static CAcInfoBalloonManager* InitBalloonManager(CAcInfoBalloonManager* pThis)
    {
        *(void**)pThis = AllocateBlock(1uL);
        return pThis;
    }

    /// <summary>
    /// Frees the inner block and zeroes the slot; a second call then finds null and does nothing,
    /// and ShowBalloon on the same object becomes a silent no-op.
    /// </summary>
    internal unsafe static void ReleaseBalloonManager(CAcInfoBalloonManager* pThis)
    {
        void* ptr = *(void**)pThis;
        if (ptr != null)
        {
            delete(ptr);
            *(long*)pThis = 0L;
        }
    }

    /// <summary>
    /// Forwards to ShowInfoBalloon only while the manager's inner slot is non-null; a released or
    /// failed manager drops the request without any error.
    /// </summary>
    internal unsafe static void ShowBalloon(CAcInfoBalloonManager* pThis, AcString* messageId, AcString* appName, AcString* title, AcString* mainMessage, AcString* detailMessage, AcString* imageUri)
    {
        CAcImpInfoBalloonManager* ptr = *(CAcImpInfoBalloonManager**)pThis;
        if (ptr != null)
        {
            ShowInfoBalloon(ptr, messageId, appName, title, mainMessage, detailMessage, imageUri);
        }
    }

    /// <summary>
    /// Same null-slot guard as ShowBalloon, routed to the XAML balloon path.
    /// </summary>
    internal unsafe static void ShowXamlBalloon(CAcInfoBalloonManager* pThis, AcString* messageId, AcString* appName, AcString* title, AcString* xamlFragment)
    {
        CAcImpInfoBalloonManager* ptr = *(CAcImpInfoBalloonManager**)pThis;
        if (ptr != null)
        {
            ShowXamlInfoBalloon(ptr, messageId, appName, title, xamlFragment);
        }
    }

    /// <summary>
    /// Overload that adds a resource instance handle; it uses the same slot check and forwards
    /// hResInst along with the strings.
    /// </summary>
    internal unsafe static void ShowBalloon(CAcInfoBalloonManager* pThis, AcString* messageId, AcString* appName, AcString* title, AcString* mainMessage, AcString* detailMessage, AcString* imageUri, HINSTANCE__* hResInst)
    {
        CAcImpInfoBalloonManager* ptr = *(CAcImpInfoBalloonManager**)pThis;
        if (ptr != null)
        {
            ShowInfoBalloon(ptr, messageId, appName, title, mainMessage, detailMessage, imageUri, hResInst);
        }
    }

    /// <summary>
    /// When the managed implementation is unavailable, the native caller still gets a new empty
    /// CStringArray (40 bytes, set up by InitStringArray), or null if the allocation fails;
    /// otherwise GetMacroNamesImp supplies the list. This method keeps no copy of the pointer, so
    /// releasing the array falls to the caller.
    /// </summary>
    internal unsafe static CStringArray* GetMacroNames()
    {
        if (!ManagedImplementationAvailable())
        {
            CStringArray* ptr = (CStringArray*)AllocateBlock(40uL);
            bool flag = false;
            CStringArray* result;
            try
            {
                if (ptr != null)
                {
                    result = InitStringArray(ptr);
                }
                else
                {
                    result = null;
                }
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    // On a failed construction the raw block goes to DeleteNative through the
                    // unwind helper, which frees it with delete.
                    ___CxxCallUnwindDelDtor(&DeleteNative, ptr);
                }
            }
            return result;
        }
        return GetMacroNamesImp();
    }

    /// <summary>
    /// Same fallback as GetMacroNames: an empty freshly allocated array, or null on allocation
    /// failure, when the managed implementation is unavailable; otherwise GetMRUNamesImp supplies
    /// the list, and the caller owns whatever comes back.
    /// </summary>
    internal unsafe static CStringArray* GetMRUNames()
    {
        if (!ManagedImplementationAvailable())
        {
            CStringArray* ptr = (CStringArray*)AllocateBlock(40uL);
            bool flag = false;
            CStringArray* result;
            try
            {
                if (ptr != null)
                {
                    result = InitStringArray(ptr);
                }
                else
                {
                    result = null;
                }
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    ___CxxCallUnwindDelDtor(&DeleteNative, ptr);
                }
            }
            return result;
        }
        return GetMRUNamesImp();
    }

    /// <summary>
    /// Reports whether the current document's macro recorder is recording; false when there is no
    /// document data.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetMacroRecorderStateImp()
    {
        IDocumentData documentData = RecorderServices.Instance().GetDocumentData();
        // The null-conditional only guards documentData; once document data exists, MacroRecorder
        // is dereferenced directly.
        return documentData?.MacroRecorder.IsRecording ?? false;
    }

    /// <summary>
    /// Checks availability first so that RecorderServices is only reached through
    /// GetMacroRecorderStateImp, after that check; when unavailable the answer is simply false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetMacroRecorderState()
    {
        if (!ManagedImplementationAvailable())
        {
            return false;
        }
        return GetMacroRecorderStateImp();
    }

    /// <summary>
    /// True while the current document has a playback macro assigned, and false when there is no
    /// document data.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetMacroPlaybackStateImp()
    {
        IDocumentData documentData = RecorderServices.Instance().GetDocumentData();
        if (documentData == null)
        {
            return false;
        }
        return documentData.PlaybackMacro != null;
    }

    /// <summary>
    /// Same availability gate as GetMacroRecorderState, with false as the fallback answer.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GetMacroPlaybackState()
    {
        if (!ManagedImplementationAvailable())
        {
            return false;
        }
        return GetMacroPlaybackStateImp();
    }

    /// <summary>
    /// True only when there is document data, a playback macro exists, and that macro reports its
    /// current node as paused; each missing piece yields false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsCurrentNodePausedImp()
    {
        IDocumentData documentData = RecorderServices.Instance().GetDocumentData();
        if (documentData == null)
        {
            return false;
        }
        IMacroNode playbackMacro = documentData.PlaybackMacro;
        if (playbackMacro != null)
        {
            return playbackMacro.IsCurrentNodePaused;
        }
        return false;
    }

    /// <summary>
    /// Availability gate for IsCurrentNodePausedImp, returning false when the managed
    /// implementation is unavailable.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsCurrentNodePaused()
    {
        if (!ManagedImplementationAvailable())
        {
            return false;
        }
        return IsCurrentNodePausedImp();
    }

    /// <summary>
    /// Passes on GetToolTipService's pointer under the service type the native caller expects, so
    /// it is null in the same cases, such as when IsNetfx30Installed reports false.
    /// </summary>
    internal unsafe static CAcToolTipService* AcMgdGetToolTipService()
    {
        return (CAcToolTipService*)GetToolTipService();
    }

    /// <summary>
    /// Does nothing when no ribbon palette set exists yet, so callers may invoke it before the
    /// ribbon is created.
    /// </summary>
    internal static void RepositionRibbonTabs(int nOffset)
    {
        if (RibbonServices.RibbonPaletteSet != null)
        {
            RibbonServicesInternal.RepositionTabs(nOffset);
        }
    }

    /// <summary>
    /// A FileNotFoundException from the ribbon path is dropped so the menu-browser update still
    /// completes; any other exception type propagates to the native caller.
    /// </summary>
    internal static void MenuBrowserButtonUpdated(int nOffset)
    {
        try
        {
            RepositionRibbonTabs(nOffset);
        }
        catch (FileNotFoundException)
        {
        }
    }

    /// <summary>
    /// Writes the flags straight onto the RecorderServices singleton, so they apply to every later
    /// recorder use.
    /// </summary>
    internal static void AcMgdSetActionRecorderFlag(ActionRecorderFlags flags)
    {
        RecorderServices.Instance().RecorderFlags = flags;
    }

    /// <summary>
    /// Function-pointer-friendly wrapper around delete, passed as the deleter to the unwind helper
    /// in GetMacroNames and GetMRUNames.
    /// </summary>
    internal unsafe static void DeleteNative(void* p)
    {
        delete(p);
    }

    /// <summary>
    /// Handle boxes in this class keep a GCHandle's IntPtr value in their first eight bytes. Free
    /// releases the handle and the slot is zeroed; GCHandle's conversion from a zero IntPtr throws
    /// InvalidOperationException, so freeing twice, or reading after a free, fails loudly instead
    /// of touching a stale handle.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static void FreeGcHandle(GcHandleBox* p)
    {
        GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)p);
        gCHandle.Free();
        *(long*)p = 0L;
    }

    /// <summary>
    /// Returns the object the handle points at; the cast throws InvalidCastException if the handle
    /// was set to a different type.
    /// </summary>
    internal unsafe static DxNotificationManager GetDxNotificationManager(GcHandleBox* p)
    {
        GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)p);
        return (DxNotificationManager)gCHandle.Target;
    }

    /// <summary>
    /// Deleting-destructor pattern: the object is always destroyed, and bit 0 of flags decides
    /// whether its memory is also freed. For example, flags 1 destroys and frees the object, while
    /// flags 0 only destroys it and leaves the storage to its owner. The returned pointer is the
    /// one passed in, even when it has just been freed.
    /// </summary>
    internal unsafe static void* DeletePlotProperty(AcDMMEPlotProperty* p, uint flags)
    {
        DestroyPlotProperty(p);
        if ((flags & 1) != 0)
        {
            delete(p);
        }
        return p;
    }

    /// <summary>
    /// Releases the settings handle and zeroes its slot, following the same free-once rule as
    /// FreeGcHandle.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static void FreeSettingsHandle(SettingsHandleBox* p)
    {
        GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)p);
        gCHandle.Free();
        *(long*)p = 0L;
    }

    /// <summary>
    /// Swaps the target of an already-allocated handle without creating a new one, so the box must
    /// have been given a handle beforehand; p is returned so the call can be chained.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static SettingsHandleBox* SetSettingsTarget(SettingsHandleBox* p, IDxExtractionSettings settings)
    {
        GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)p);
        gCHandle.Target = settings;
        return p;
    }

    /// <summary>
    /// Reads the settings object back out of the handle; InvalidCastException if the target is not
    /// an IDxExtractionSettings.
    /// </summary>
    internal unsafe static IDxExtractionSettings GetSettingsTarget(SettingsHandleBox* p)
    {
        GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)p);
        return (IDxExtractionSettings)gCHandle.Target;
    }

    /// <summary>
    /// Performs the same read as GetSettingsTarget and gives the same result.
    /// </summary>
    internal unsafe static IDxExtractionSettings PeekSettingsTarget(SettingsHandleBox* p)
    {
        GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)p);
        return (IDxExtractionSettings)gCHandle.Target;
    }

    /// <summary>
    /// Allocates a normal GCHandle, so the extractor stays reachable from native memory and is not
    /// collected until FreeExtractorHandle releases the handle; without that call it stays alive
    /// for the whole process.
    /// </summary>
    internal unsafe static ExtractorHandleBox* CreateExtractorHandle(ExtractorHandleBox* p, DxDrawingDataExtractor extractor)
    {
        *(IntPtr*)p = (IntPtr)GCHandle.Alloc(extractor);
        return p;
    }

    /// <summary>
    /// Releases the extractor handle created by CreateExtractorHandle and zeroes the slot, so a
    /// second free throws instead of releasing twice.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static void FreeExtractorHandle(ExtractorHandleBox* p)
    {
        GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)p);
        gCHandle.Free();
        *(long*)p = 0L;
    }

    /// <summary>
    /// Reads the extractor back; valid only between CreateExtractorHandle and FreeExtractorHandle.
    /// </summary>
    internal unsafe static DxDrawingDataExtractor GetExtractorFromHandle(ExtractorHandleBox* p)
    {
        GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)p);
        return (DxDrawingDataExtractor)gCHandle.Target;
    }

    /// <summary>
    /// Allocator deallocation hook: _Count is ignored and the whole block goes to delete in one
    /// call.
    /// </summary>
    internal unsafe static void DeallocatePlotProperty(StdAuAllocator* _this, AcDMMEPlotProperty* _Ptr, ulong _Count)
    {
        delete(_Ptr);
    }

    /// <summary>
    /// Placement copy-construction for allocator use: a null _Ptr is skipped, otherwise _Val is
    /// copied into the storage at _Ptr. On a throw, the finally calls the two-argument delete,
    /// whose body is empty, so the storage stays with the allocator that supplied it.
    /// </summary>
    internal unsafe static void ConstructXmlAttribute(NativeCell* alloc, AcDMMXMLAttribute* _Ptr, AcDMMXMLAttribute* _Val)
    {
        bool flag = false;
        try
        {
            if (_Ptr != null)
            {
                CopyConstructXmlAttribute(_Ptr, _Val);
            }
            flag = true;
        }
        finally
        {
            if (!flag)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    /// <summary>
    /// Same placement copy-construction pattern as ConstructXmlAttribute, for plot properties: null
    /// _Ptr skips construction, and a failure leaves the storage with the allocator.
    /// </summary>
    internal unsafe static void ConstructPlotProperty(StdAuAllocator* _this, AcDMMEPlotProperty* _Ptr, AcDMMEPlotProperty* _Val)
    {
        bool flag = false;
        try
        {
            if (_Ptr != null)
            {
                CopyConstructPlotProperty(_Ptr, _Val);
            }
            flag = true;
        }
        finally
        {
            if (!flag)
            {
                delete(_Ptr, _Ptr);
            }
        }
    }

    /// <summary>
    /// Placement-delete counterpart for the construct helpers above: it frees nothing, because the
    /// memory belongs to the caller's allocator, not to the object being built.
    /// </summary>
    internal unsafe static void delete(void* p0, void* p1)
    {
    }

    /// <summary>
    /// Destroys every element in the half-open range [_First, _Last); the allocator pointer is
    /// reinterpreted as NativeCell for the range helper, and the tag argument only selects the
    /// helper overload.
    /// </summary>
    internal unsafe static void DestroyXmlAttributes(StdAwRange* alloc, AcDMMXMLAttribute* _First, AcDMMXMLAttribute* _Last)
    {
        DestroyXmlAttributeRange(_First, _Last, (NativeCell*)alloc, default(std._Nonscalar_ptr_iterator_tag));
    }

    /// <summary>
    /// Hooks one handler to all six panel events in a fixed order; calling it twice for the same
    /// handler subscribes it twice to each event.
    /// </summary>
    internal unsafe static void AttachPanelEvents(QPPanelEventService* pThis, void* handler)
    {
        AttachPanelEvent1(pThis, handler);
        AttachPanelEvent2(pThis, handler);
        AttachPanelEvent3(pThis, handler);
        AttachPanelEvent4(pThis, handler);
        AttachPanelEvent5(pThis, handler);
        AttachPanelEvent6(pThis, handler);
    }

    /// <summary>
    /// Returns _this and copies nothing from param0.
    /// </summary>
    internal unsafe static QPPanelEventService* ReturnPanelEventService(QPPanelEventService* _this, QPPanelEventService* param0)
    {
        return _this;
    }

    /// <summary>
    /// Marking the dock click as handled stops the ribbon from acting on it, so clicking the dock
    /// control on the quick-properties frame does not dock the panel.
    /// </summary>
    internal static void OnQPFrameClickDock(object obj, ClickEventArgs arg)
    {
        arg.Handled = true;
    }

    /// <summary>
    /// Re-attaches the frame event handlers whenever the panel floats, so the frame in use after
    /// the float is the one that carries the handlers.
    /// </summary>
    internal static void OnQPPanelFloated(object obj, EventArgs arg)
    {
        QPRibbonTabManager.AddFrameEventHandlers();
    }

    /// <summary>
    /// Reports the expansion to the native panel service as 1; OnQPPanelCollapsed sends 0 for the
    /// opposite state.
    /// </summary>
    internal unsafe static void OnQPPanelExpanded(object obj, EventArgs arg)
    {
        SetQPPanelExpandedState(GetQPPanelEventService(), 1);
    }

    internal unsafe static void OnQPPanelCollapsed(object obj, EventArgs arg)
    {
        SetQPPanelExpandedState(GetQPPanelEventService(), 0);
    }

    /// <summary>
    /// Sets up the quick-properties contextual ribbon panel as a floating, non-dockable panel that
    /// starts off-screen. It runs only when the palette set has both a control and content. It
    /// returns early once the tab found in the control is already the stored quick-properties tab,
    /// which keeps the Floated, Expanded and Collapsed handlers below from being attached a second
    /// time.
    /// </summary>
    internal static void AddQPRibbonPanel()
    {
        RibbonPaletteSet ribbonPaletteSet = RibbonServices.CreateRibbonPaletteSet();
        if (ribbonPaletteSet != null && ribbonPaletteSet.RibbonControl != null && ribbonPaletteSet.RibbonContent != null)
        {
            RibbonControl ribbonControl = ribbonPaletteSet.RibbonControl;
            QPRibbonTabManager.AddRibbonEventHandlers(ribbonControl);
            RibbonTab qPTab = QPRibbonTabManager.GetQPTab();
            RibbonTab shownTab = ribbonControl.FindTab(QPRibbonTabManager.QPTabId());
            // Same tab object means setup has already happened; going on would add duplicate event
            // subscriptions.
            if (qPTab != null && shownTab == qPTab)
            {
                return;
            }
            // The tab comes from the ribbon content's contextual tabs; if it is not defined there,
            // no panel is configured.
            RibbonTab contextualTab = ribbonPaletteSet.RibbonContent.FindContextualTab(QPRibbonTabManager.QPTabId());
            if (contextualTab != null)
            {
                // Activates the contextual tab before searching for the panel.
                contextualTab.IsActive = true;
                // Searches the whole control first and falls back to the contextual tab itself; if
                // neither holds the panel, setup stops with the tab activated but no panel
                // changes.
                RibbonPanel ribbonPanel = ribbonControl.FindPanelByAlias(QPRibbonTabManager.QPPanelAlias(), false);
                if (ribbonPanel == null)
                {
                    ribbonPanel = contextualTab.FindPanelByAlias(QPRibbonTabManager.QPPanelAlias());
                    if (ribbonPanel == null)
                    {
                        return;
                    }
                }
                // The panel opens on hover, cannot dock or switch orientation, and hides the tab
                // title, so it behaves as a free-floating palette.
                ribbonPanel.ExpandOnMouseOver = true;
                if (ribbonPanel.Source != null)
                {
                    ribbonPanel.Source.Title = QPRibbonTabManager.GetPanelTitle();
                }
                ribbonPanel.Floated += OnQPPanelFloated;
                ribbonPanel.Expanded += OnQPPanelExpanded;
                ribbonPanel.Collapsed += OnQPPanelCollapsed;
                contextualTab.ShowTitle = false;
                ribbonPanel.CanDock = false;
                ribbonPanel.CanToggleOrientation = false;
                // (-1000, -1000) puts the new floating frame off-screen until native code
                // positions it, for example through SetQPRibbonPanelFloatingLoc.
                ribbonPanel.InitialFloatingLocation = new Point(-1000.0, -1000.0);
                RibbonServicesInternal.ShowContextualTabSet(QPRibbonTabManager.QPTabSetId(), true, true);
                // Stores the tab as it appears in the control after the tab set is shown;
                // GetQPTab, and therefore every later panel lookup in this class, depends on this
                // value.
                QPRibbonTabManager.SetQPTab(ribbonControl.FindTab(QPRibbonTabManager.QPTabId()));
                // Looks the panel up again after the tab set is shown.
                RibbonPanel shownPanel = ribbonControl.FindPanelByAlias(QPRibbonTabManager.QPPanelAlias(), false);
                // An already floating panel only needs its frame handlers re-added; otherwise it
                // is made floating, an event that OnQPPanelFloated, subscribed above, reacts to.
                if (shownPanel.IsFloating)
                {
                    if (shownPanel.FloatingFrame != null)
                    {
                        QPRibbonTabManager.AddFrameEventHandlers();
                    }
                }
                else
                {
                    shownPanel.IsFloating = true;
                }
                // Moves the frame off-screen whether or not the panel was floating before this
                // call.
                if (shownPanel.FloatingFrame != null)
                {
                    shownPanel.FloatingFrame.Left = -1000.0;
                    shownPanel.FloatingFrame.Top = -1000.0;
                }
            }
        }
    }

    /// <summary>
    /// Width defaults to 305 unless the frame reports a positive actual width. Height is the
    /// expanded or floating panel height, plus QPFrameCaptionHeight when a frame exists. Example:
    /// not expanded, FloatingHeight 200, caption 20 gives height 220 with a frame and 200 without
    /// one.
    /// </summary>
    internal unsafe static void GetFloatingPanelSize(RibbonPanel panel, double* dWidth, double* dHeight)
    {
        *dWidth = 305.0;
        double num = (panel.IsExpanded ? panel.ExpandedHeight : panel.FloatingHeight);
        if (panel.FloatingFrame != null)
        {
            if (panel.FloatingFrame.ActualWidth > 0.0)
            {
                *dWidth = panel.FloatingFrame.ActualWidth;
            }
            *dHeight = QPFrameCaptionHeight + num;
        }
        else
        {
            *dHeight = num;
        }
    }

    /// <summary>
    /// Reads the frame's current position, lets VerifyForDisplayContraint adjust it by reference,
    /// and writes it back; without a floating frame nothing changes.
    /// </summary>
    internal static void VerifyQPPanelDisplay()
    {
        RibbonTab qPTab = QPRibbonTabManager.GetQPTab();
        RibbonPanel ribbonPanel = qPTab?.RibbonControl?.FindPanelByAlias(QPRibbonTabManager.QPPanelAlias(), false);
        if (ribbonPanel != null && ribbonPanel.FloatingFrame != null)
        {
            Point point = new Point(ribbonPanel.FloatingFrame.Left, ribbonPanel.FloatingFrame.Top);
            VerifyForDisplayContraint(ref point, ribbonPanel);
            ribbonPanel.FloatingFrame.Top = point.Y;
            ribbonPanel.FloatingFrame.Left = point.X;
        }
    }

    /// <summary>
    /// Example: a caption height of 18 gives 22; a caption height of 0 or below adds nothing,
    /// giving just 4.
    /// </summary>
    internal static double GetQPPanelExtraVLen()
    {
        return ((QPFrameCaptionHeight > 0.0) ? QPFrameCaptionHeight : 0.0) + 4.0;
    }

    /// <summary>
    /// A nonzero value floats the panel and returns. Zero first makes the ribbon palette set
    /// visible, when one exists, and then docks the panel, so the docked panel has a shown host.
    /// </summary>
    internal static void SetQPRibbonPanelFloating(int bFloat)
    {
        RibbonTab qPTab = QPRibbonTabManager.GetQPTab();
        RibbonPanel ribbonPanel = qPTab?.RibbonControl?.FindPanelByAlias(QPRibbonTabManager.QPPanelAlias(), false);
        if (ribbonPanel != null)
        {
            if (bFloat != 0)
            {
                ribbonPanel.IsFloating = true;
                return;
            }
            RibbonPaletteSet ribbonPaletteSet = RibbonServices.RibbonPaletteSet;
            if (ribbonPaletteSet != null)
            {
                ribbonPaletteSet.Visible = true;
            }
            ribbonPanel.IsFloating = false;
        }
    }

    /// <summary>
    /// Applies only to a floating panel that has a frame. The integer coordinates become doubles,
    /// pass through VerifyForDisplayContraint, and are then written as the frame's Top and Left.
    /// </summary>
    internal static void SetQPRibbonPanelFloatingLoc(int nFloatingX, int nFloatingY)
    {
        RibbonTab qPTab = QPRibbonTabManager.GetQPTab();
        RibbonPanel ribbonPanel = qPTab?.RibbonControl?.FindPanelByAlias(QPRibbonTabManager.QPPanelAlias(), false);
        if (ribbonPanel != null && ribbonPanel.IsFloating && ribbonPanel.FloatingFrame != null)
        {
            Point point = default(Point);
            point.X = nFloatingX;
            point.Y = nFloatingY;
            VerifyForDisplayContraint(ref point, ribbonPanel);
            ribbonPanel.FloatingFrame.Top = point.Y;
            ribbonPanel.FloatingFrame.Left = point.X;
        }
    }

    /// <summary>
    /// Any nonzero bShow counts as true, for example both 1 and -1 show the tab; the same
    /// conversion is used by the other tab toggles below.
    /// </summary>
    internal static void acmgdShowBlockEditorRibbonTab(int bShow)
    {
        RibbonServicesInternal.ShowBlockEditorRibbonTab(bShow != 0);
    }

    internal static void acmgdShowRefEditRibbonTab(int bShow)
    {
        RibbonServicesInternal.ShowRefEditRibbonTab(bShow != 0);
    }

    internal static void acmgdShowTableRibbonTab(int bShow)
    {
        RibbonServicesInternal.ShowTableRibbonTab(bShow != 0);
    }

    internal static void acmgdShowMTextRibbonTab(int bShow)
    {
        RibbonServicesInternal.ShowMTextRibbonTab(bShow != 0);
    }

    /// <summary>
    /// Nonzero means rendering is active; the value goes to the ribbon as a bool.
    /// </summary>
    internal static void acmgdEnableRibbonForRender(int bRendering)
    {
        RibbonServicesInternal.EnableRibbonForRender(bRendering != 0);
    }

    /// <summary>
    /// Returns a malloc-owned, null-terminated copy of the ribbon's dynamic help text, or null when
    /// there is no text or the allocation fails. The caller must release it through FreeMemory. The
    /// temporary HGlobal copy is freed on both the success and the failure path.
    /// </summary>
    internal unsafe static char* acmgdGetRibbonDynamicHelpData()
    {
        string ribbonDynamicHelpData = RibbonServicesInternal.GetRibbonDynamicHelpData();
        if (ribbonDynamicHelpData == null)
        {
            return null;
        }
        IntPtr globalCopy = Marshal.StringToHGlobalUni(ribbonDynamicHelpData);
        // count includes the terminating null; for "ab" it is 3 characters, giving a byteCount of
        // 6.
        ulong count = (ulong)(ribbonDynamicHelpData.Length + 1);
        ulong byteCount;
        // Doubling a count above long.MaxValue would wrap, so byteCount saturates at
        // ulong.MaxValue instead; that request cannot be met, so the null path below is taken.
        if (count <= long.MaxValue)
        {
            byteCount = count * 2uL;
        }
        else
        {
            byteCount = ulong.MaxValue;
        }
        char* result = (char*)AllocateRaw(byteCount);
        if (result == null)
        {
            Marshal.FreeHGlobal(globalCopy);
            return null;
        }
        // The capacity passed is count characters, exactly the length plus the terminator, so the
        // copy fills the block completely.
        wcscpy_s(result, count, (char*)globalCopy.ToPointer());
        Marshal.FreeHGlobal(globalCopy);
        return result;
    }

    /// <summary>
    /// Shows the dialog modally and returns 0 whatever the user did.
    /// </summary>
    internal static int acmgdShowHideableDialogSettingsDialog()
    {
        HideableDialogSettingsDialog hideableDialogSettingsDialog = new HideableDialogSettingsDialog();
        Application.ShowModalWindow(null, hideableDialogSettingsDialog, true);
        return 0;
    }

    internal static void SetQPRibbonPanelOpacity(double idleOpacity, double activeOpacity)
    {
        RibbonTab qPTab = QPRibbonTabManager.GetQPTab();
        RibbonPanel ribbonPanel = qPTab?.RibbonControl?.FindPanelByAlias(QPRibbonTabManager.QPPanelAlias(), false);
        _ = ribbonPanel?.FloatingFrame;
    }

    /// <summary>
    /// x and y are written only when true is returned; on false, because there is no panel or no
    /// frame, the caller's values stay untouched.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool GetQPRibbonPanelPosition(double* x, double* y)
    {
        RibbonTab qPTab = QPRibbonTabManager.GetQPTab();
        RibbonPanel ribbonPanel = qPTab?.RibbonControl?.FindPanelByAlias(QPRibbonTabManager.QPPanelAlias(), false);
        if (ribbonPanel != null && ribbonPanel.FloatingFrame != null)
        {
            *x = ribbonPanel.FloatingFrame.Left;
            *y = ribbonPanel.FloatingFrame.Top;
            return true;
        }
        return false;
    }

    /// <summary>
    /// A null title or a missing quick-properties tab leaves the current title unchanged; otherwise
    /// the native text is copied into a managed string.
    /// </summary>
    internal unsafe static void SetQPRibbonTabTitle(char* title)
    {
        if (title != null)
        {
            RibbonTab qPTab = QPRibbonTabManager.GetQPTab();
            if (qPTab != null)
            {
                qPTab.Title = new string(title);
            }
        }
    }

    /// <summary>
    /// Null titles are ignored; otherwise the raw pointer goes to QPRibbonTabManager.SetPanelTitle
    /// unchanged.
    /// </summary>
    internal unsafe static void SetQPRibbonPanelTitle(char* title)
    {
        if (title != null)
        {
            QPRibbonTabManager.SetPanelTitle(title);
        }
    }

    /// <summary>
    /// Both heights grow by 8 before use, and the floating and docked heights share the normal
    /// value. ExpandedHeight becomes NaN when the adjusted expanded height is not larger than the
    /// normal one. Example: 100 and 150 give 108 and 158, so ExpandedHeight is 158; 100 and 100
    /// give NaN.
    /// </summary>
    internal static void SetQPPanelHeight(uint dwHeight, uint dwExpandHeight)
    {
        RibbonTab qPTab = QPRibbonTabManager.GetQPTab();
        RibbonPanel ribbonPanel = qPTab?.RibbonControl?.FindPanelByAlias(QPRibbonTabManager.QPPanelAlias(), false);
        if (ribbonPanel != null)
        {
            dwExpandHeight += 8u;
            dwHeight += 8u;
            ribbonPanel.FloatingHeight = dwHeight;
            ribbonPanel.DockedHeight = dwHeight;
            ribbonPanel.ExpandedHeight = ((dwExpandHeight <= dwHeight) ? double.NaN : ((double)dwExpandHeight));
        }
    }

    /// <summary>
    /// Any nonzero value expands the panel; a missing panel makes the call a no-op.
    /// </summary>
    internal static void SetQPPanelExpand(int bExpand)
    {
        RibbonTab qPTab = QPRibbonTabManager.GetQPTab();
        RibbonPanel ribbonPanel = qPTab?.RibbonControl?.FindPanelByAlias(QPRibbonTabManager.QPPanelAlias(), false);
        if (ribbonPanel != null)
        {
            ribbonPanel.IsExpanded = bExpand != 0;
        }
    }

    /// <summary>
    /// Returns 0 both when the panel is missing and when it is collapsed, so callers cannot tell
    /// these cases apart.
    /// </summary>
    internal static int GetQPPanelExpand()
    {
        RibbonTab qPTab = QPRibbonTabManager.GetQPTab();
        RibbonPanel ribbonPanel = qPTab?.RibbonControl?.FindPanelByAlias(QPRibbonTabManager.QPPanelAlias(), false);
        if (ribbonPanel == null)
        {
            return 0;
        }
        return ribbonPanel.IsExpanded ? 1 : 0;
    }

    /// <summary>
    /// As with GetQPPanelExpand, 0 covers both a missing panel and a docked one.
    /// </summary>
    internal static int IsQPPanelFloating()
    {
        RibbonTab qPTab = QPRibbonTabManager.GetQPTab();
        RibbonPanel ribbonPanel = qPTab?.RibbonControl?.FindPanelByAlias(QPRibbonTabManager.QPPanelAlias(), false);
        if (ribbonPanel == null)
        {
            return 0;
        }
        return ribbonPanel.IsFloating ? 1 : 0;
    }

    /// <summary>
    /// Wraps the native class without autoDelete, so the managed wrapper does not free the native
    /// class object; the veto check is called with true and the result becomes 1 or 0.
    /// </summary>
    internal unsafe static int ClassIsVetoed(AcRxClass* pCls)
    {
        return ObjectPropertyManagerProperties.ClassIsVetoed((RXClass)RXObject.Create(new IntPtr(pCls), false), true) ? 1 : 0;
    }

    /// <summary>
    /// Returns 1 or 0. With no palette set or control the answer is 0. With no host window the
    /// control's own IsVisible decides; otherwise the host handle must be a live window and
    /// visible.
    /// </summary>
    internal unsafe static int IsRibbonCtlVisible()
    {
        RibbonPaletteSet ribbonPaletteSet = RibbonServices.RibbonPaletteSet;
        if (ribbonPaletteSet == null)
        {
            return 0;
        }
        RibbonControl ribbonControl = ribbonPaletteSet.RibbonControl;
        if (ribbonControl == null)
        {
            return 0;
        }
        IRibbonControlHostWindow hostWindow = ribbonControl.HostWindow;
        if (hostWindow == null)
        {
            return ribbonControl.IsVisible ? 1 : 0;
        }
        HWND__* hWnd = (HWND__*)hostWindow.WindowHandle.ToPointer();
        if (IsWindow(hWnd) != 0 && IsWindowVisible(hWnd) != 0)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Raises the popup-opened notification with a null source; FirePopupClosedEvent below mirrors
    /// it.
    /// </summary>
    internal static void FirePopupOpenedEvent()
    {
        RibbonPopupServices.FirePopupOpenedEvent(null);
    }

    internal static void FirePopupClosedEvent()
    {
        RibbonPopupServices.FirePopupClosedEvent(null);
    }

    /// <summary>
    /// Nonzero shows the quick-properties tab set; zero hides the tab through the control, which is
    /// skipped when the control is absent. Without a palette set nothing happens.
    /// </summary>
    internal static void SwitchQPContextualTab(int bOn)
    {
        RibbonPaletteSet ribbonPaletteSet = RibbonServices.RibbonPaletteSet;
        if (ribbonPaletteSet != null)
        {
            if (bOn != 0)
            {
                RibbonServicesInternal.ShowContextualTabSet(QPRibbonTabManager.QPTabSetId(), true, true);
            }
            else if (ribbonPaletteSet.RibbonControl != null)
            {
                ribbonPaletteSet.RibbonControl.HideContextualTab(QPRibbonTabManager.QPTabId());
            }
        }
    }

    internal static void OpenQPPanelContextMenu()
    {
    }

    /// <summary>
    /// Reports 1 only when a palette set exists and is visible.
    /// </summary>
    internal static int IsRibbonVisible()
    {
        RibbonPaletteSet ribbonPaletteSet = RibbonServices.RibbonPaletteSet;
        if (ribbonPaletteSet != null && ribbonPaletteSet.Visible)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Hands back the native palette set behind the managed wrapper, or null before any ribbon
    /// palette set exists.
    /// </summary>
    internal unsafe static CAdUiPaletteSet* acedGetRibbonPaletteSet()
    {
        if (RibbonServices.RibbonPaletteSet == null)
        {
            return null;
        }
        return (CAdUiPaletteSet*)RibbonServices.RibbonPaletteSet.UnmanagedObject.ToPointer();
    }

    /// <summary>
    /// Frees the cached tooltip service and clears the pointer, so the next GetToolTipService call
    /// builds a new one.
    /// </summary>
    internal unsafe static void ReleaseToolTipHandle()
    {
        if (toolTipServiceInstance != null)
        {
            delete(toolTipServiceInstance);
            toolTipServiceInstance = null;
        }
    }

    /// <summary>
    /// Copies the native switches into the shared CommandToolTipSetting. Unlike the ribbon toggles,
    /// each flag is true only when it equals exactly 1, so a value of 2 or -1 turns the feature
    /// off. pThis is not used.
    /// </summary>
    internal unsafe static void ApplyToolTipSettings(CAcImpToolTipService* pThis, int bShowToolTip, int bShowShortcut, int bShowCLICommand, int bShowTag, int bShowExtendedContent, int nExtendedContentDelay)
    {
        CommandToolTipSetting instance = CommandToolTipSetting.Instance;
        instance.ShowToolTip = bShowToolTip == 1;
        instance.ShowShortcut = bShowShortcut == 1;
        instance.ShowCLICommand = bShowCLICommand == 1;
        instance.ShowUserTag = bShowTag == 1;
        instance.ShowExtendedContent = bShowExtendedContent == 1;
        instance.ExtendedContentDelay = nExtendedContentDelay;
    }

    /// <summary>
    /// Converts the managed bool result to 1 or 0 for native callers.
    /// </summary>
    internal unsafe static int ShowCurrentToolTip(CAcImpToolTipService* pThis)
    {
        return AcadToolTip.ShowCurrentCommandToolTipHelp() ? 1 : 0;
    }

    /// <summary>
    /// Returns null without allocating when IsNetfx30Installed is false. Otherwise it lazily builds
    /// one 56-byte service through ConstructToolTipService and caches it; a failed allocation
    /// leaves the cache null so a later call tries again, and a throw during construction deletes
    /// the block through the flag and finally pattern.
    /// </summary>
    internal unsafe static CAcImpToolTipService* GetToolTipService()
    {
        if (!IsNetfx30Installed())
        {
            return null;
        }
        if (toolTipServiceInstance == null)
        {
            CAcImpToolTipService* ptr = (CAcImpToolTipService*)AllocateBlock(56uL);
            bool flag = false;
            CAcImpToolTipService* result;
            try
            {
                if (ptr != null)
                {
                    result = ConstructToolTipService(ptr);
                }
                else
                {
                    result = null;
                }
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    delete(ptr);
                }
            }
            toolTipServiceInstance = result;
        }
        return toolTipServiceInstance;
    }

    internal unsafe static void NotifyToolTipInfo(CAcImpToolTipService* pThis, AcPropertyToolTipInfo* pInfo)
    {
    }

    /// <summary>
    /// Frees the timer handle and zeroes its slot under the same free-once rule as the other handle
    /// boxes.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static void FreeTimerHandle(TimerHandleBox* p)
    {
        GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)p);
        gCHandle.Free();
        *(long*)p = 0L;
    }

    /// <summary>
    /// Returns the TimerMgr the handle points at; a zeroed slot makes the GCHandle conversion
    /// throw.
    /// </summary>
    internal unsafe static TimerMgr GetTimerManager(TimerHandleBox* p)
    {
        GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)p);
        return (TimerMgr)gCHandle.Target;
    }

    /// <summary>
    /// Frees and zeroes the tooltip handle slot.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static void FreeToolTipHandle(ToolTipHandleBox* p)
    {
        GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)p);
        gCHandle.Free();
        *(long*)p = 0L;
    }

    /// <summary>
    /// Casts the handle target to CommandToolTip; InvalidCastException if it holds another type.
    /// </summary>
    internal unsafe static CommandToolTip GetCommandToolTip(ToolTipHandleBox* p)
    {
        GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)p);
        return (CommandToolTip)gCHandle.Target;
    }

    /// <summary>
    /// Frees and zeroes the tooltip-content handle slot.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static void FreeToolTipContentHandle(ToolTipContentHandleBox* p)
    {
        GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)p);
        gCHandle.Free();
        *(long*)p = 0L;
    }

    /// <summary>
    /// Reads the CommandToolTipContent held by the handle.
    /// </summary>
    internal unsafe static CommandToolTipContent GetToolTipContent(ToolTipContentHandleBox* p)
    {
        GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)p);
        return (CommandToolTipContent)gCHandle.Target;
    }

    /// <summary>
    /// Frees and zeroes the URI-list handle slot.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static void FreeUriListHandle(UriListHandleBox* p)
    {
        GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)p);
        gCHandle.Free();
        *(long*)p = 0L;
    }

    /// <summary>
    /// Reads the List&lt;Uri&gt; held by the handle; the list is returned itself, so changes made
    /// by the caller are seen by other holders of the same handle.
    /// </summary>
    internal unsafe static List<Uri> GetUriList(UriListBox* p)
    {
        GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)p);
        return (List<Uri>)gCHandle.Target;
    }

    /// <summary>
    /// False only when __native_dllmain_reason is 0 or 1 and __native_vcclrit_reason is still
    /// uint.MaxValue; every other combination, including __native_dllmain_reason equal to
    /// uint.MaxValue, gives true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNativeRuntimeReady()
    {
        return (__native_dllmain_reason == uint.MaxValue) || (__native_vcclrit_reason != uint.MaxValue) || (__native_dllmain_reason != 1 && __native_dllmain_reason != 0);
    }

    internal unsafe static int KeepAliveCookie(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// True when app-domain exit handlers exist but the app domain is not marked initialized, or
    /// when process exit handlers exist while neither the process flag nor the native startup state
    /// shows initialization.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ShouldRunExitCallbacks()
    {
        if ((HasAppDomainExitHandlers() && !AppDomainInitialized) || (HasProcessExitHandlers() && !ProcessInitialized && __native_startup_state == __enative_startup_state.__uninitialized))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Setting AppExitEnabled to 0 makes later OnAppExit calls return at once.
    /// </summary>
    internal static void ResetExitCount()
    {
        AppExitEnabled = 0;
    }

    /// <summary>
    /// Reopens the one-shot latch so OnAppExit may run its work again.
    /// </summary>
    internal static void ResetExitFlag()
    {
        AppExitCallbackFlag = 0;
    }

    internal static void ResetPendingFlag()
    {
        ExitRequested = false;
    }

    internal static void ResetProgressStateCurrent()
    {
        ProgressStateCurrent = Progress.State.Zero;
    }

    internal static void ResetProgressStateUpdate()
    {
        ProgressStateUpdate = Progress.State.Zero;
    }

    internal static void ResetProgressStateFinal()
    {
        ProgressStateFinal = Progress.State.Zero;
    }

    internal static void ResetProgressStateSecondary()
    {
        ProgressStateSecondary = Progress.State.Zero;
    }

    /// <summary>
    /// Named entry point for the app-exit callback, used by HandleLanguageError during cleanup.
    /// </summary>
    internal static void InvokeAppExitCallback()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Order matters: exit callbacks run first, then the app-domain flag drops. Only if this module
    /// owns native startup does it run _cexit and reset the startup state and ownership, and the
    /// process flag is cleared last. Returns 0 in every case.
    /// </summary>
    internal unsafe static int RunExitCallbacks(void* cookie)
    {
        _exit_callback();
        AppDomainInitialized = false;
        if (OwnsNativeStartup)
        {
            _cexit();
            __native_startup_state = __enative_startup_state.__uninitialized;
            OwnsNativeStartup = false;
        }
        ProcessInitialized = false;
        return 0;
    }

    /// <summary>
    /// PrePrepareMethod and the reliability contract mark this handler for preparation ahead of
    /// time so it can run while the process or domain is shutting down.
    /// </summary>
    [PrePrepareMethod]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void OnAppExit(object source, EventArgs arguments)
    {
        // Runs only when exit handling is enabled and no earlier call already claimed the latch.
        if (AppExitEnabled == 0 || Interlocked.Exchange(ref AppExitCallbackFlag, value: 1) != 0)
        {
            return;
        }
        // Every exit runs the app-exit callback, and only the module that brings the count to zero
        // also runs OnLastModuleExit. Example: with two modules loaded the first call drops the
        // count to 1 and runs only the callback; the second drops it to 0 and runs both.
        if (Interlocked.Decrement(ref InitializedModuleCount) == 0)
        {
            _app_exit_callback();
            OnLastModuleExit();
        }
        else
        {
            _app_exit_callback();
        }
    }

    /// <summary>
    /// Undoes the module count taken by RunLanguageSupport after a failed load, using the same
    /// last-module rule as OnAppExit. If that cleanup throws, ChainException raises a
    /// ModuleLoadException holding both the load failure and the cleanup failure. If cleanup
    /// succeeds this returns normally, and the caller then reports the original error.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal unsafe static void HandleLanguageError(LanguageSupport* ls, Exception innerException)
    {
        try
        {
            if (Interlocked.Decrement(ref InitializedModuleCount) == 0)
            {
                InvokeAppExitCallback();
                OnLastModuleExit();
            }
            else
            {
                InvokeAppExitCallback();
            }
        }
        catch (Exception ex)
        {
            ChainException(innerException, ex);
        }
        catch
        {
            ChainException(innerException, null);
        }
    }

    /// <summary>
    /// Initializes language support for the module. It stores the failure message, counts the
    /// module, and then calls InitializeLanguageSupport. On any failure the count is undone only if
    /// it was taken, and ReportError then always throws a ModuleLoadException with the stored
    /// message.
    /// </summary>
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal unsafe static void RunLanguageSupport(LanguageSupport* ls)
    {
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            // Reuses ls as an error-target box: its first slot's handle now holds the message that
            // GetErrorTarget reads back in the catch blocks.
            SetErrorTarget((ErrorTargetBox*)ls, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            // The empty try with the work in finally is a constrained region: the increment and
            // flag = true cannot be split by an asynchronous abort, so flag is true exactly when
            // the count was raised.
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref InitializedModuleCount);
                flag = true;
            }
            InitializeLanguageSupport(ls);
        }
        catch (Exception ex)
        {
            // Only a raised count is undone; a failure before the increment skips
            // HandleLanguageError, which would otherwise lower a count this call never raised.
            if (flag)
            {
                HandleLanguageError(ls, ex);
            }
            ReportError(GetErrorTarget((ErrorTargetBox*)ls), ex);
        }
        catch
        {
            if (flag)
            {
                HandleLanguageError(ls, null);
            }
            ReportError(GetErrorTarget((ErrorTargetBox*)ls), null);
        }
    }

    /// <summary>
    /// Frees the handle in the first slot of ls and zeroes it, under the same free-once rule as the
    /// other boxes.
    /// </summary>
    internal unsafe static void FreeLanguageHandle(LanguageSupport* p)
    {
        GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)p);
        gCHandle.Free();
        *(long*)p = 0L;
    }

    /// <summary>
    /// Replaces the target of the existing handle with the message string and returns p for
    /// chaining; the box must already hold an allocated handle.
    /// </summary>
    [DebuggerStepThrough]
    internal unsafe static ErrorTargetBox* SetErrorTarget(ErrorTargetBox* p, string message)
    {
        GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)p);
        gCHandle.Target = message;
        return p;
    }

    /// <summary>
    /// Returns the message stored by SetErrorTarget; InvalidCastException if the handle holds a
    /// non-string.
    /// </summary>
    internal unsafe static string GetErrorTarget(ErrorTargetBox* p)
    {
        GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)p);
        return (string)gCHandle.Target;
    }
}
