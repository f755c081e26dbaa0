/*
 * Checks that the session tags view model takes album and year from the audio data model, writes
 * edits back only while enabled, and that reset clears both sides.
 */
using Capture;
using Xunit;
using ZenroRa.Audio.ViewModel.RecordingSession;

namespace ZenroRa.Tests
{
    public class SessionTagsTests
    {
        [Fact]
        public void AlbumAndYearReachTheDataModelOnlyWhileEnabledAndResetClearsThem()
        {
            var audio = new CaptureAudioDataModel();
            audio.SetCurrentSessionTags(new SessionTags { Album = "Live", Year = 1999 });
            var tags = new SessionTagsViewModel(audio);
            Assert.Equal("Live", tags.Album);
            Assert.Equal("1999", tags.Year);

            // While disabled, the edit stays in the view model and the data model keeps the old
            // album.
            tags.Album = "Studio";
            Assert.Equal("Live", audio.CurrentSessionTags.Album);

            // Enabling pushes the pending album to the model and turns on track number
            // auto-increment.
            tags.Enable(true);
            Assert.True(audio.IsSessionTagsActive);
            Assert.Equal("Studio", audio.CurrentSessionTags.Album);
            Assert.True(audio.CurrentSessionTags.AutoIncrementTrackNumber);

            tags.Year = "2005";
            Assert.Equal(2005, audio.CurrentSessionTags.Year);
            // A year that is not a number is ignored, and the model keeps 2005.
            tags.Year = "20x5";
            Assert.Equal(2005, audio.CurrentSessionTags.Year);

            tags.Enable(false);
            // Reset after disabling empties the album on both sides and sets the model's year to
            // 0.
            tags.ResetTagsCommand.Execute(null);
            Assert.False(audio.IsSessionTagsActive);
            Assert.Equal(string.Empty, tags.Album);
            Assert.Equal(string.Empty, audio.CurrentSessionTags.Album);
            Assert.Equal(0, audio.CurrentSessionTags.Year);
        }
    }
}
