using System;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Windows;

/// <summary>
/// The host's part: loads the module, shows one info balloon through the module's balloon manager
/// with host strings that it builds, and prints what the host's balloon manager received.
/// </summary>
internal static unsafe class Program
{
    /// <summary>A host string, by the layout of stubs/native/hoststubs.c.</summary>
    private static AcString* NewAcString(string s)
    {
        byte* p = (byte*)Marshal.AllocHGlobal(16);
        *(IntPtr*)p = Marshal.StringToHGlobalUni(s);
        *(uint*)(p + 8) = (uint)s.Length;
        return (AcString*)p;
    }

    private static void Main()
    {
        CAcInfoBalloonManager* manager = Module1.GetBalloonManagerPointer();
        Module1.ShowBalloon(manager, NewAcString("SAVE_DONE"), NewAcString("Example host"),
            NewAcString("Drawing saved"), NewAcString("The drawing was saved."),
            NewAcString("Saved to /tmp/plan.dwg."), NewAcString("file:///tmp/saved.png"));
        foreach (InfoBalloonEventArgs balloon in InfoBalloonManager.GetManager().Shown)
        {
            Console.WriteLine("Balloon " + balloon.MessageId + " from " + balloon.AppName);
            Console.WriteLine("  title:  " + balloon.Title);
            Console.WriteLine("  main:   " + balloon.MainMessage);
            Console.WriteLine("  detail: " + balloon.DetailMessage);
            Console.WriteLine("  image:  " + balloon.ImageUri);
        }
    }
}
