// Stand-in for the host CAD program's runtime wrappers, property inspector, data extraction and
// action recorder services. Only what the module uses is here, with the state that the host's side
// sets up and reads back.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>A managed object that wraps a native one.</summary>
    public class DisposableWrapper
    {
        public DisposableWrapper(IntPtr unmanagedObject, bool autoDelete)
        {
            UnmanagedObject = unmanagedObject;
            AutoDelete = autoDelete;
        }

        public IntPtr UnmanagedObject { get; }
        public bool AutoDelete { get; }
    }

    public class RXObject : DisposableWrapper
    {
        public RXObject(IntPtr unmanagedObject, bool autoDelete) : base(unmanagedObject, autoDelete)
        {
        }

        /// <summary>
        /// Wraps a native object. The stand-in knows no native types: the only objects the module
        /// hands it are classes, so it wraps each as an RXClass.
        /// </summary>
        public static RXObject Create(IntPtr unmanagedPointer, bool autoDelete)
        {
            return new RXClass(unmanagedPointer, autoDelete);
        }
    }

    public class RXClass : RXObject
    {
        public RXClass(IntPtr unmanagedObject, bool autoDelete) : base(unmanagedObject, autoDelete)
        {
        }
    }
}

namespace Autodesk.AutoCAD.PropertyInspector
{
    using Autodesk.AutoCAD.Runtime;

    public static class ObjectPropertyManagerProperties
    {
        /// <summary>The native classes whose objects the property inspector does not show.</summary>
        public static List<IntPtr> VetoedClasses { get; } = new List<IntPtr>();

        /// <summary>The stand-in knows no class hierarchy, so it checks the class alone.</summary>
        public static bool ClassIsVetoed(RXClass cls, bool includeParents)
        {
            return VetoedClasses.Contains(cls.UnmanagedObject);
        }
    }
}

namespace Autodesk.AutoCAD.DataExtraction
{
    public class DxNotificationManager
    {
    }

    public interface IDxExtractionSettings
    {
    }

    public class DxExtractionSettings : IDxExtractionSettings
    {
    }

    public class DxDrawingDataExtractor
    {
    }
}

namespace Autodesk.AutoCAD.MacroRecorder
{
    [Flags]
    public enum ActionRecorderFlags
    {
        None = 0
    }

    public interface IMacroRecorder
    {
        bool IsRecording { get; }
    }

    public interface IMacroNode
    {
        bool IsCurrentNodePaused { get; }
    }

    public interface IDocumentData
    {
        IMacroRecorder MacroRecorder { get; }
        IMacroNode PlaybackMacro { get; }
    }

    /// <summary>The recorder's data of one document, with its recorder.</summary>
    public class DocumentData : IDocumentData, IMacroRecorder
    {
        public bool IsRecording { get; set; }
        public IMacroRecorder MacroRecorder => this;
        public IMacroNode PlaybackMacro { get; set; }
    }

    public class MacroNode : IMacroNode
    {
        public bool IsCurrentNodePaused { get; set; }
    }

    public class RecorderServices
    {
        private static RecorderServices instance;

        /// <summary>The services, once the host has loaded the action recorder; else null.</summary>
        public static RecorderServices Instance()
        {
            return instance;
        }

        public static RecorderServices Load()
        {
            return instance ?? (instance = new RecorderServices());
        }

        public static void Unload()
        {
            instance = null;
        }

        /// <summary>The data of the current document; null when there is none.</summary>
        public IDocumentData DocumentData { get; set; }
        public ActionRecorderFlags RecorderFlags { get; set; }
        public List<string> MacroNames { get; } = new List<string>();
        public List<string> MRUNames { get; } = new List<string>();

        public IDocumentData GetDocumentData()
        {
            return DocumentData;
        }
    }
}
