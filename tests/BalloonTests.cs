/*
 * Drives the module's balloon functions with native strings and reads the result back from the
 * manager's Shown list, so each check looks at the balloon added last. GetBalloonManagerPointer
 * hands out the same pointer on every call. A manager made with InitBalloonManager and then
 * released passes no balloon on.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.Windows;
using Xunit;
using static Native;

public unsafe class BalloonTests
{
    /// <summary>
    /// Shown keeps every balloon of the run, oldest first, so its last entry is the one the test
    /// just showed.
    /// </summary>
    private static InfoBalloonEventArgs Last => InfoBalloonManager.GetManager().Shown.Last();

    private static void Show(CAcInfoBalloonManager* manager, string imageUri)
    {
        Module1.ShowBalloon(manager, NewAcString("id1"), NewAcString("App"), NewAcString("Title"),
            NewAcString("Main"), NewAcString("Detail"), NewAcString(imageUri));
    }

    [Fact]
    public void ShowBalloonHandsEveryStringToTheManager()
    {
        Show(Module1.GetBalloonManagerPointer(), "file:///tmp/i.png");
        Assert.Equal(new[] { "id1", "App", "Title", "Main", "Detail" },
            new[] { Last.MessageId, Last.AppName, Last.Title, Last.MainMessage, Last.DetailMessage });
        Assert.Equal(new Uri("file:///tmp/i.png"), Last.ImageUri);
    }

    [Fact]
    public void TheManagerIsCreatedOnce()
    {
        Assert.True(Module1.GetBalloonManagerPointer() == Module1.GetBalloonManagerPointer());
    }

    [Fact]
    public void AnEmptyOrMalformedImageUriShowsTheBalloonWithoutImage()
    {
        // Counts are compared with the starting count because balloons from earlier tests stay in
        // the shared list.
        int shown = InfoBalloonManager.GetManager().Shown.Count;
        Show(Module1.GetBalloonManagerPointer(), "");
        Assert.Null(Last.ImageUri);
        // An unparseable URI also yields a balloon with no image instead of an exception, so both
        // calls add an entry and the count rises by 2.
        Show(Module1.GetBalloonManagerPointer(), "http://[bad");
        Assert.Null(Last.ImageUri);
        Assert.Equal(shown + 2, InfoBalloonManager.GetManager().Shown.Count);
    }

    [Fact]
    public void TheOtherBalloonsReachTheManager()
    {
        CAcInfoBalloonManager* manager = Module1.GetBalloonManagerPointer();
        // This overload takes one more argument, passed as null here; a relative path comes back
        // as a relative Uri.
        Module1.ShowBalloon(manager, NewAcString("id2"), NewAcString("App"), NewAcString("T"),
            NewAcString("M"), NewAcString("D"), NewAcString("images/a.png"), null);
        Assert.Equal("id2", Last.MessageId);
        Assert.Equal(new Uri("images/a.png", UriKind.Relative), Last.ImageUri);
        Module1.ShowXamlBalloon(manager, NewAcString("id3"), NewAcString("App"), NewAcString("T"), NewAcString("<Grid/>"));
        Assert.Equal("<Grid/>", Last.XamlFragment);
    }

    [Fact]
    public void AReleasedManagerShowsNothingAndReleasesOnce()
    {
        // Builds a manager in an 8-byte block and releases it; showing through it afterwards adds
        // nothing, and the second release at 245 must complete without throwing.
        CAcInfoBalloonManager* manager = Module1.InitBalloonManager((CAcInfoBalloonManager*)Module1.AllocateBlock(8));
        Module1.ReleaseBalloonManager(manager);
        int shown = InfoBalloonManager.GetManager().Shown.Count;
        Show(manager, "");
        Assert.Equal(shown, InfoBalloonManager.GetManager().Shown.Count);
        Module1.ReleaseBalloonManager(manager);
    }
}
