using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using CommandToolTip = Autodesk.AutoCAD.Windows.CommandToolTip;
using CommandToolTipContent = Autodesk.AutoCAD.Windows.CommandToolTipContent;

internal partial class Module1
{
    internal unsafe static CAcImpToolTipService* toolTipServiceInstance;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNetfx30Installed()
    {
        // The tooltips are WPF windows, which the .NET Framework has from version 3.0 on.
        try
        {
            Assembly.Load("PresentationFramework, Version=3.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            return true;
        }
        catch (IOException)
        {
            return false;
        }
    }

    /// <summary>
    /// Builds the service in its block: handles to its own TimerMgr, its tooltip, the tooltip's
    /// content and its URI list.
    /// </summary>
    internal unsafe static CAcImpToolTipService* ConstructToolTipService(CAcImpToolTipService* p)
    {
        *p = default(CAcImpToolTipService);
        CommandToolTipContent content = new CommandToolTipContent();
        *(IntPtr*)&p->TimerManager = (IntPtr)GCHandle.Alloc(new TimerMgr(p));
        *(IntPtr*)&p->ToolTip = (IntPtr)GCHandle.Alloc(new CommandToolTip { Content = content });
        *(IntPtr*)&p->ToolTipContent = (IntPtr)GCHandle.Alloc(content);
        *(IntPtr*)&p->UriList = (IntPtr)GCHandle.Alloc(new List<Uri>());
        return p;
    }
}
