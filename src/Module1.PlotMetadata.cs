internal partial class Module1
{
    internal unsafe static void CopyConstructPlotProperty(AcDMMEPlotProperty* p, AcDMMEPlotProperty* from)
    {
        // Each field gets its own copy, so destroying either property later never frees the
        // other's strings.
        p->Name = CopyNativeString(from->Name);
        p->Value = CopyNativeString(from->Value);
    }

    internal unsafe static void DestroyPlotProperty(AcDMMEPlotProperty* p)
    {
        // FreeNativeString also sets each field to null once its string is freed.
        FreeNativeString(ref p->Name);
        FreeNativeString(ref p->Value);
    }

    internal unsafe static void CopyConstructXmlAttribute(AcDMMXMLAttribute* p, AcDMMXMLAttribute* from)
    {
        p->Name = CopyNativeString(from->Name);
        p->Value = CopyNativeString(from->Value);
    }

    /// <summary>
    /// Frees the strings of each attribute from first up to, but not including, last.
    /// </summary>
    internal unsafe static void DestroyXmlAttributeRange(AcDMMXMLAttribute* first, AcDMMXMLAttribute* last, NativeCell* alloc, std._Nonscalar_ptr_iterator_tag tag)
    {
        for (AcDMMXMLAttribute* p = first; p != last; p++)
        {
            FreeNativeString(ref p->Name);
            FreeNativeString(ref p->Value);
        }
    }

    /// <summary>A copy of a null-terminated 2-byte string in the C runtime's heap; null stays null.</summary>
    internal unsafe static char* CopyNativeString(char* s)
    {
        if (s == null)
        {
            return null;
        }
        // The count includes the terminator: for "ab", s[2] is '\0', so the loop stops at count 3
        // and 6 bytes are allocated.
        ulong count = 1;
        while (s[count - 1] != '\0')
        {
            count++;
        }
        char* copy = (char*)AllocateRaw(count * 2);
        // When the allocation fails, null is returned and nothing is copied.
        if (copy != null)
        {
            // wcscpy_s takes the buffer size in characters, terminator included, so it gets count,
            // not the byte size.
            wcscpy_s(copy, count, s);
        }
        return copy;
    }

    internal unsafe static void FreeNativeString(ref char* s)
    {
        FreeMemory(s);
        s = null;
    }
}
