using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.MacroRecorder;

internal partial class Module1
{
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ManagedImplementationAvailable()
    {
        // The recorder services exist once the host has loaded the action recorder.
        return RecorderServices.Instance() != null;
    }

    internal unsafe static CStringArray* GetMacroNamesImp()
    {
        return NewStringArray(RecorderServices.Instance().MacroNames);
    }

    internal unsafe static CStringArray* GetMRUNamesImp()
    {
        return NewStringArray(RecorderServices.Instance().MRUNames);
    }

    /// <summary>
    /// A new 40-byte native string array holding the names in order; the caller owns it.
    /// </summary>
    internal unsafe static CStringArray* NewStringArray(IEnumerable<string> names)
    {
        CStringArray* ptr = (CStringArray*)AllocateBlock(40uL);
        bool flag = false;
        CStringArray* result;
        try
        {
            result = (ptr != null) ? InitStringArray(ptr) : null;
            flag = true;
        }
        finally
        {
            if (!flag)
            {
                ___CxxCallUnwindDelDtor(&DeleteNative, ptr);
            }
        }
        if (result != null)
        {
            long index = 0;
            foreach (string name in names)
            {
                fixed (char* chars = name)
                {
                    SetArrayElement(result, index++, chars);
                }
            }
        }
        return result;
    }

    /// <summary>Runs the deleting destructor of an object whose construction threw.</summary>
    internal unsafe static void ___CxxCallUnwindDelDtor(delegate*<void*, void> dtor, void* obj)
    {
        dtor(obj);
    }
}
