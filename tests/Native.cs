/*
 * Builds and reads native strings and string arrays by raw byte offsets. Test parallelism is
 * turned off so that the tests' shared static state is never touched by two tests at once.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The host's side of native data, by the layout of stubs/native/hoststubs.c.</summary>
internal static unsafe class Native
{
    [DllImport("hoststubs")]
    internal static extern int CexitCount();

    internal static AcString* NewAcString(string s)
    {
        // Block layout: a pointer to a UTF-16 copy at offset 0 and the character count as uint at
        // offset 8; "abc" gives length 3.
        byte* p = (byte*)Marshal.AllocHGlobal(16);
        *(IntPtr*)p = Marshal.StringToHGlobalUni(s);
        *(uint*)(p + 8) = (uint)s.Length;
        return (AcString*)p;
    }

    internal static string[] ReadStringArray(CStringArray* array)
    {
        // The array holds its char pointer table at offset 0 and its count as a long at offset 8;
        // each entry is read up to its terminating null.
        char** data = *(char***)array;
        string[] result = new string[*(long*)((byte*)array + 8)];
        for (int i = 0; i < result.Length; i++)
        {
            result[i] = new string(data[i]);
        }
        return result;
    }
}
