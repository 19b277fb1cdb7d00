/*
 * Exercises the module's load and exit path through the exit lists and startup flags that Module1
 * exposes as static fields, which the tests write directly. xUnit calls Dispose after each test,
 * and it puts the module back to one started instance. Exit entries are function pointers to
 * methods that log into ran, so the order in which they ran can be checked; the lists run from the
 * last entry back to the first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class StartupTests : IDisposable
{
    /// <summary>
    /// Shared by all tests; ExitList clears it whenever a new list is built.
    /// </summary>
    private static readonly List<int> ran = new List<int>();

    private static void First() { ran.Add(1); }
    private static void Second() { ran.Add(2); }
    private static void Fails() { throw new InvalidProgramException("cleanup"); }

    /// <summary>
    /// Allocates an unmanaged array of function pointers; callers set the end pointer one past the
    /// last entry.
    /// </summary>
    private static void** ExitList(params IntPtr[] functions)
    {
        void** list = (void**)Marshal.AllocHGlobal(functions.Length * sizeof(void*));
        for (int i = 0; i < functions.Length; i++)
        {
            list[i] = (void*)functions[i];
        }
        ran.Clear();
        return list;
    }

    private static void SetAppDomainList(params IntPtr[] functions)
    {
        Module1.__onexitbegin_app_domain = ExitList(functions);
        Module1.__onexitend_app_domain = Module1.__onexitbegin_app_domain + functions.Length;
    }

    /// <summary>
    /// Unmanaged pointers to static methods, cast to IntPtr so that they can be stored in the
    /// native lists.
    /// </summary>
    private static readonly IntPtr first = (IntPtr)(delegate*<void>)&First;
    private static readonly IntPtr second = (IntPtr)(delegate*<void>)&Second;

    /// <summary>Starts the module as its load does.</summary>
    private static void Start()
    {
        LanguageSupport ls;
        *(IntPtr*)&ls = (IntPtr)GCHandle.Alloc(null);
        try
        {
            Module1.RunLanguageSupport(&ls);
        }
        finally
        {
            Module1.FreeLanguageHandle(&ls);
        }
    }

    /// <summary>Leaves the module started once, as the tests find it.</summary>
    public void Dispose()
    {
        // Clears both exit lists first, so entries set by the finished test don't stay behind.
        Module1.__onexitbegin_app_domain = Module1.__onexitend_app_domain = null;
        Module1.__onexitbegin_process = Module1.__onexitend_process = null;
        // The module is restarted only when the test ended it, for example after OnAppExit brought
        // the count to 0; ResetExitFlag comes first because an exit is handled only once, as the
        // second OnAppExit call in TheStartedModuleRunsItsExitListOnce shows.
        if (Module1.InitializedModuleCount == 0)
        {
            Module1.ResetExitFlag();
            Start();
        }
        // The state and all the flags are forced back to fully started, because tests such as
        // OnlyTheOwnerOfNativeStartupEndsIt clear them.
        Module1.__native_startup_state = __enative_startup_state.__initialized;
        Module1.OwnsNativeStartup = Module1.ProcessInitialized = Module1.AppDomainInitialized = true;
        Module1.AppExitEnabled = 1;
    }

    [Fact]
    public void TheStartedModuleRunsItsExitListOnce()
    {
        Assert.Equal(1, Module1.InitializedModuleCount);
        Assert.Equal(__enative_startup_state.__initialized, Module1.__native_startup_state);
        SetAppDomainList(first, second);
        // The list runs backwards, so ran reads 2, 1; the second call finds the module already
        // exited and runs nothing.
        Module1.OnAppExit(null, EventArgs.Empty);
        Module1.OnAppExit(null, EventArgs.Empty);
        Assert.Equal(new[] { 2, 1 }, ran);
        Assert.Equal(0, Module1.InitializedModuleCount);
        Assert.False(Module1.HasAppDomainExitHandlers());
    }

    [Fact]
    public void NothingRunsAtExitBeforeItIsEnabled()
    {
        // After ResetExitCount, OnAppExit runs no entry and the module count stays at 1.
        Module1.ResetExitCount();
        SetAppDomainList(first);
        Module1.OnAppExit(null, EventArgs.Empty);
        Assert.Empty(ran);
        Assert.Equal(1, Module1.InitializedModuleCount);
    }

    [Fact]
    public void OnlyTheOwnerOfNativeStartupEndsIt()
    {
        int cexits = Native.CexitCount();
        Module1.OwnsNativeStartup = false;
        // Without ownership, RunExitCallbacks neither calls the native exit nor changes the
        // startup state.
        Module1.RunExitCallbacks(null);
        Assert.Equal(cexits, Native.CexitCount());
        Assert.Equal(__enative_startup_state.__initialized, Module1.__native_startup_state);
        Module1.__onexitbegin_process = ExitList(first, second);
        Module1.__onexitend_process = Module1.__onexitbegin_process + 2;
        Module1.OwnsNativeStartup = true;
        // With ownership, it runs the process list backwards, calls the native exit once, and
        // resets the state and all three flags.
        Module1.RunExitCallbacks(null);
        Assert.Equal(new[] { 2, 1 }, ran);
        Assert.Equal(cexits + 1, Native.CexitCount());
        Assert.Equal(__enative_startup_state.__uninitialized, Module1.__native_startup_state);
        Assert.False(Module1.OwnsNativeStartup || Module1.ProcessInitialized || Module1.AppDomainInitialized);
    }

    [Fact]
    public void ExitCallbacksAreNeededForHandlersOfAnEndedDomainOrProcess()
    {
        SetAppDomainList(first);
        // Pending domain handlers need exit callbacks only once the domain is marked as ended.
        Assert.False(Module1.ShouldRunExitCallbacks());
        Module1.AppDomainInitialized = false;
        Assert.True(Module1.ShouldRunExitCallbacks());
        Module1.__onexitbegin_app_domain = Module1.__onexitend_app_domain = null;
        Assert.False(Module1.ShouldRunExitCallbacks());
        Module1.__onexitbegin_process = ExitList(first);
        Module1.__onexitend_process = Module1.__onexitbegin_process + 1;
        // For the process list, an ended process is not enough: the native startup state must also
        // be uninitialized.
        Module1.ProcessInitialized = false;
        Assert.False(Module1.ShouldRunExitCallbacks());
        Module1.__native_startup_state = __enative_startup_state.__uninitialized;
        Assert.True(Module1.ShouldRunExitCallbacks());
    }

    [Fact]
    public void AFailedStartIsUndoneAndReported()
    {
        Module1.__native_startup_state = __enative_startup_state.__initializing;
        // A start while native startup is still initializing fails with a ModuleLoadException that
        // wraps an InvalidOperationException, and the module count stays at 1.
        ModuleLoadException e = Assert.Throws<ModuleLoadException>(() => Start());
        Assert.Equal("The C++ module failed to load.\n", e.Message);
        Assert.IsType<InvalidOperationException>(e.InnerException);
        Assert.Equal(1, Module1.InitializedModuleCount);
        // When a domain exit entry throws during the undo, the start's error stays the inner
        // exception and the cleanup failure is kept separately in CleanupException.
        SetAppDomainList((IntPtr)(delegate*<void>)&Fails);
        e = Assert.Throws<ModuleLoadException>(() => Start());
        Assert.IsType<InvalidOperationException>(e.InnerException);
        Assert.Equal("cleanup", e.CleanupException.Message);
        Assert.Equal(1, Module1.InitializedModuleCount);
    }

    [Fact]
    public void TheNativeRuntimeIsReadyUnlessAnAttachOrDetachIsUnderWay()
    {
        // Ready by default; setting the dllmain reason to 1 makes it not ready unless the vcclrit
        // reason is also 1, and the last line restores both to uint.MaxValue.
        Assert.True(Module1.IsNativeRuntimeReady());
        Module1.__native_dllmain_reason = 1;
        Assert.False(Module1.IsNativeRuntimeReady());
        Module1.__native_vcclrit_reason = 1;
        Assert.True(Module1.IsNativeRuntimeReady());
        Module1.__native_dllmain_reason = Module1.__native_vcclrit_reason = uint.MaxValue;
    }
}
