/*
 * Drives Main end to end the way a drag and drop onto the program would, using two real files.
 */
using Xunit;

namespace AutoEqDrop.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void DroppedFilesBecomeMp3ByDefaultWithNoWaveBehind()
        {
            var folder = TestAudio.NewFolder();
            var ogg = TestAudio.Make(folder, "programDrop.ogg");
            var flac = TestAudio.Make(folder, "programDrop2.flac");

            Program.Main(new[] { ogg, flac });

            Assert.True(Utility.FileExistsAndHasContents(Path.Combine(folder, "programDrop_AutoEQ.mp3"), 1000));
            Assert.True(Utility.FileExistsAndHasContents(Path.Combine(folder, "programDrop2_AutoEQ.mp3"), 1000));
            // With default settings, each wave is encoded to mp3 and then deleted, so the folder
            // keeps no wave.
            Assert.Empty(Directory.GetFiles(folder, "*.wav"));
        }
    }
}
