/*
 * Checks how the module copies and deletes plot properties and XML attributes, each holding a name
 * and a value as UTF-16 pointers. It also checks the boxes that keep a managed object behind a GC
 * handle. A copy gets its own string buffers, deletion nulls the pointers, and freeing a box
 * zeroes all of it. The last test checks that the class veto lookup answers 1 only for a
 * registered class pointer.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.DataExtraction;
using Autodesk.AutoCAD.PropertyInspector;
using Xunit;

public unsafe class HandleAndPlotTests
{
    [Fact]
    public void ACopiedPlotPropertyOwnsItsStrings()
    {
        AcDMMEPlotProperty source = new AcDMMEPlotProperty { Name = (char*)Marshal.StringToHGlobalUni("Paper"), Value = (char*)Marshal.StringToHGlobalUni("ISO A3") };
        AcDMMEPlotProperty* copy = (AcDMMEPlotProperty*)Module1.AllocateBlock((ulong)sizeof(AcDMMEPlotProperty));
        Module1.ConstructPlotProperty(null, copy, &source);
        Assert.Equal("Paper=ISO A3", new string(copy->Name) + "=" + new string(copy->Value));
        Assert.True(copy->Name != source.Name && copy->Value != source.Value);
        // Deleting with 0 returns the same pointer and nulls both strings, which leaves the block
        // usable for the second copy at 267.
        Assert.True(Module1.DeletePlotProperty(copy, 0) == copy);
        Assert.True(copy->Name == null && copy->Value == null);
        Module1.ConstructPlotProperty(null, copy, &source);
        // The source's strings are read after both deletions, which shows they were never shared
        // with the copy.
        Module1.DeletePlotProperty(copy, 1);
        Assert.Equal("Paper", new string(source.Name));
    }

    [Fact]
    public void XmlAttributesAreCopiedAndDestroyedAsARange()
    {
        AcDMMXMLAttribute source = new AcDMMXMLAttribute { Name = (char*)Marshal.StringToHGlobalUni("version"), Value = (char*)Marshal.StringToHGlobalUni("1.0") };
        AcDMMXMLAttribute* range = stackalloc AcDMMXMLAttribute[3];
        Module1.ConstructXmlAttribute(null, range, &source);
        Module1.ConstructXmlAttribute(null, range + 1, &source);
        Module1.ConstructXmlAttribute(null, range + 2, &source);
        Assert.Equal("1.0", new string(range[1].Value));
        // The end pointer is exclusive: elements 0 and 1 are cleared, while element 2 keeps its
        // strings, as 282 and 283 check.
        Module1.DestroyXmlAttributes(null, range, range + 2);
        Assert.True(range[0].Name == null && range[1].Value == null);
        Assert.Equal("version", new string(range[2].Name));
    }

    [Fact]
    public void AnExtractorInABoxComesBackUntilFreed()
    {
        ExtractorHandleBox box;
        DxDrawingDataExtractor extractor = new DxDrawingDataExtractor();
        // The box is not set up first, and CreateExtractorHandle fills it itself; after
        // FreeExtractorHandle, all eight bytes read as zero.
        Module1.CreateExtractorHandle(&box, extractor);
        Assert.Same(extractor, Module1.GetExtractorFromHandle(&box));
        Module1.FreeExtractorHandle(&box);
        Assert.Equal(0L, *(long*)&box);
    }

    [Fact]
    public void SettingsSetInABoxAreReadBack()
    {
        SettingsHandleBox box;
        *(IntPtr*)&box = (IntPtr)GCHandle.Alloc(null);
        DxExtractionSettings settings = new DxExtractionSettings();
        Module1.SetSettingsTarget(&box, settings);
        Assert.Same(settings, Module1.GetSettingsTarget(&box));
        // Get and Peek both return the object that was stored.
        Assert.Same(settings, Module1.PeekSettingsTarget(&box));
        Module1.FreeSettingsHandle(&box);
        Assert.Equal(0L, *(long*)&box);
    }

    [Fact]
    public void OnlyVetoedClassesAreVetoed()
    {
        // A registered address answers 1 and an unlisted one answers 0, so the lookup works on
        // pointer values alone.
        ObjectPropertyManagerProperties.VetoedClasses.Add((IntPtr)0x2000);
        Assert.Equal(1, Module1.ClassIsVetoed((AcRxClass*)0x2000));
        Assert.Equal(0, Module1.ClassIsVetoed((AcRxClass*)0x3000));
    }
}
