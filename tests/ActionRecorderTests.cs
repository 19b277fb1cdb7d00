/*
 * Checks that the module's recorder queries read the recorder services: the macro names and the
 * recently used names come back as native string arrays in list order. The recording, playback and
 * paused states follow the document data, and all three are false once the services are unloaded
 * or have no document data. Each test goes through Load, which sets the document data before any
 * query.
 */
using Autodesk.AutoCAD.MacroRecorder;
using Xunit;
using static Native;

public unsafe class ActionRecorderTests
{
    private static RecorderServices Load(IDocumentData data)
    {
        RecorderServices services = RecorderServices.Load();
        services.DocumentData = data;
        return services;
    }

    [Fact]
    public void TheRecordersNamesComeBackInOrder()
    {
        RecorderServices services = Load(null);
        services.MacroNames.Clear();
        services.MacroNames.AddRange(new[] { "Setup", "Plot all", "Purge" });
        services.MRUNames.Clear();
        services.MRUNames.AddRange(new[] { "Purge", "Setup" });
        Assert.Equal(new[] { "Setup", "Plot all", "Purge" }, ReadStringArray(Module1.GetMacroNames()));
        Assert.Equal(new[] { "Purge", "Setup" }, ReadStringArray(Module1.GetMRUNames()));
    }

    [Fact]
    public void WithoutTheRecorderTheNamesAreEmptyAndNothingRuns()
    {
        // The data claims recording and a paused playback, so the false results after Unload come
        // from the missing services and not from the data.
        Load(new DocumentData { IsRecording = true, PlaybackMacro = new MacroNode { IsCurrentNodePaused = true } });
        RecorderServices.Unload();
        Assert.Empty(ReadStringArray(Module1.GetMacroNames()));
        Assert.Empty(ReadStringArray(Module1.GetMRUNames()));
        Assert.False(Module1.GetMacroRecorderState() || Module1.GetMacroPlaybackState() || Module1.IsCurrentNodePaused());
    }

    [Fact]
    public void WithoutDocumentDataNothingRecordsPlaysOrPauses()
    {
        Load(null);
        Assert.False(Module1.GetMacroRecorderState() || Module1.GetMacroPlaybackState() || Module1.IsCurrentNodePaused());
    }

    [Fact]
    public void TheStatesFollowTheDocumentData()
    {
        DocumentData data = new DocumentData { IsRecording = true };
        Load(data);
        Assert.True(Module1.GetMacroRecorderState());
        Assert.False(Module1.GetMacroPlaybackState());
        // Playback depends only on whether a playback macro is set, while pause reads that macro's
        // own flag, as the checks at 169 and 171 show.
        data.PlaybackMacro = new MacroNode();
        Assert.True(Module1.GetMacroPlaybackState());
        Assert.False(Module1.IsCurrentNodePaused());
        data.PlaybackMacro = new MacroNode { IsCurrentNodePaused = true };
        Assert.True(Module1.IsCurrentNodePaused());
    }

    [Fact]
    public void TheFlagsReachTheRecorder()
    {
        RecorderServices services = Load(null);
        // The cast value is passed on unchanged; the test checks only that RecorderFlags ends up
        // equal to it.
        Module1.AcMgdSetActionRecorderFlag((ActionRecorderFlags)5);
        Assert.Equal((ActionRecorderFlags)5, services.RecorderFlags);
    }
}
