using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal static uint __native_dllmain_reason = uint.MaxValue;

    internal static uint __native_vcclrit_reason = uint.MaxValue;

    internal static __enative_startup_state __native_startup_state;

    internal static bool AppDomainInitialized;

    internal static bool ProcessInitialized;

    internal static bool OwnsNativeStartup;

    internal static int InitializedModuleCount;

    internal unsafe static void** __onexitbegin_process;

    internal unsafe static void** __onexitend_process;

    /// <summary>
    /// The module's load: starts its language support with a fresh handle for the load-failure
    /// message, as the host does when it loads the module.
    /// </summary>
    unsafe static Module1()
    {
        LanguageSupport languageSupport;
        *(IntPtr*)&languageSupport = (IntPtr)GCHandle.Alloc(null);
        try
        {
            RunLanguageSupport(&languageSupport);
        }
        finally
        {
            FreeLanguageHandle(&languageSupport);
        }
    }

    internal unsafe static void InitializeLanguageSupport(LanguageSupport* ls)
    {
        // The first module to start takes native startup and owns it; a start already under way
        // is a conflict.
        if (__native_startup_state == __enative_startup_state.__initializing)
        {
            throw new InvalidOperationException("Native startup is already in progress.");
        }
        if (__native_startup_state == __enative_startup_state.__uninitialized)
        {
            __native_startup_state = __enative_startup_state.__initializing;
            // The managed half runs no native initializers, so startup completes at once.
            __native_startup_state = __enative_startup_state.__initialized;
            OwnsNativeStartup = true;
        }
        ProcessInitialized = true;
        AppDomainInitialized = true;
        AppExitEnabled = 1;
        AppDomain.CurrentDomain.DomainUnload += OnAppExit;
        AppDomain.CurrentDomain.ProcessExit += OnAppExit;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool HasAppDomainExitHandlers()
    {
        return __onexitbegin_app_domain != __onexitend_app_domain;
    }

    internal unsafe static void _app_exit_callback()
    {
        RunExitList(ref __onexitbegin_app_domain, ref __onexitend_app_domain);
        __exit_list_size_app_domain = 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool HasProcessExitHandlers()
    {
        return __onexitbegin_process != __onexitend_process;
    }

    internal unsafe static void _exit_callback()
    {
        RunExitList(ref __onexitbegin_process, ref __onexitend_process);
    }

    /// <summary>Runs an exit list's functions last to first, then empties it.</summary>
    internal unsafe static void RunExitList(ref void** begin, ref void** end)
    {
        void** first = begin;
        for (void** entry = end; entry > first; )
        {
            entry--;
            if (*entry != null)
            {
                ((delegate*<void>)*entry)();
            }
        }
        begin = null;
        end = null;
    }

    internal unsafe static void OnLastModuleExit()
    {
        RunExitCallbacks(null);
    }
}

/// <summary>
/// The module's load failure: its message, the original exception and, where the cleanup after it
/// failed too, that failure.
/// </summary>
internal class ModuleLoadException : Exception
{
    internal ModuleLoadException(string message, Exception innerException, Exception cleanupException = null) : base(message, innerException)
    {
        CleanupException = cleanupException;
    }

    internal Exception CleanupException { get; }
}
