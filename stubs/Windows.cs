// Stand-in for the host CAD program's window services: the info balloon manager, the command
// tooltips and their settings, and the application's modal windows. Only what the module uses is
// here; each class keeps what it was given so that the host's side can read it back.
using System;
using System.Collections.Generic;
using System.Windows;

namespace Autodesk.AutoCAD.Windows
{
    public class InfoBalloonEventArgs : EventArgs
    {
        public InfoBalloonEventArgs(string messageId, string appName, string title, string mainMessage, string detailMessage, Uri imageUri)
        {
            MessageId = messageId;
            AppName = appName;
            Title = title;
            MainMessage = mainMessage;
            DetailMessage = detailMessage;
            ImageUri = imageUri;
        }

        public InfoBalloonEventArgs(string messageId, string appName, string title, string xamlFragment)
        {
            MessageId = messageId;
            AppName = appName;
            Title = title;
            XamlFragment = xamlFragment;
        }

        public string MessageId { get; }
        public string AppName { get; }
        public string Title { get; }
        public string MainMessage { get; }
        public string DetailMessage { get; }
        public Uri ImageUri { get; }
        public string XamlFragment { get; }
    }

    public class InfoBalloonManager
    {
        private static readonly InfoBalloonManager manager = new InfoBalloonManager();

        /// <summary>The balloons shown so far, oldest first.</summary>
        public List<InfoBalloonEventArgs> Shown { get; } = new List<InfoBalloonEventArgs>();

        public static InfoBalloonManager GetManager()
        {
            return manager;
        }

        public void ShowInfoBalloon(InfoBalloonEventArgs args)
        {
            Shown.Add(args);
        }
    }

    public class AcadToolTip
    {
        /// <summary>The tooltip under the cursor, if any.</summary>
        public static AcadToolTip Current { get; set; }

        public int ShowCount { get; private set; }
        public int HelpShowCount { get; private set; }

        public void Show()
        {
            ShowCount++;
        }

        /// <summary>Shows the help of the current tooltip; false when there is none.</summary>
        public static bool ShowCurrentCommandToolTipHelp()
        {
            if (Current == null)
            {
                return false;
            }
            Current.HelpShowCount++;
            return true;
        }
    }

    public class CommandToolTipContent
    {
    }

    public class CommandToolTip
    {
        public CommandToolTipContent Content { get; set; }
    }

    public class CommandToolTipSetting
    {
        public static CommandToolTipSetting Instance { get; } = new CommandToolTipSetting();

        public bool ShowToolTip { get; set; }
        public bool ShowShortcut { get; set; }
        public bool ShowCLICommand { get; set; }
        public bool ShowUserTag { get; set; }
        public bool ShowExtendedContent { get; set; }
        public int ExtendedContentDelay { get; set; }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        /// <summary>Shows a window modally over its owner; the stand-in keeps no size or position.</summary>
        public static bool? ShowModalWindow(Window owner, Window window, bool persistSizeAndPosition)
        {
            window.Owner = owner;
            return window.ShowDialog();
        }
    }
}
