/*
 * Runs the sox processor on a real generated tone and on a missing file, so sox must be installed.
 * The tests check which extensions it accepts, the output it writes and the temporary wave it
 * cleans up.
 */
using Xunit;

namespace AutoEqDrop.Tests
{
    public class ProcessorSoxTests
    {
        private readonly IProcessor processor = new ProcessorSox();

        [Fact]
        public void ProcessWritesTheEqualizedWaveAndRemovesTheTemporaryOne()
        {
            var folder = TestAudio.NewFolder();
            var input = TestAudio.Make(folder, "soxProcess.ogg");
            var output = Path.Combine(folder, "soxProcess_AutoEQ.wav");

            Assert.True(processor.IsInstalled);
            Assert.True(processor.SupportsExtension(input));
            // The extension check ignores case, so .FLAC is accepted while mp3 input is not.
            Assert.True(processor.SupportsExtension("song.FLAC"));
            Assert.False(processor.SupportsExtension("song.mp3"));

            // The third argument carries sox effect words, here a bass boost.
            processor.Process(input, output, "bass +3");

            Assert.True(Utility.FileExistsAndHasContents(output, 1000));
            // The intermediate wave goes to the system temp folder with a _temp suffix, and none
            // may be left there afterwards.
            Assert.Empty(Directory.GetFiles(Path.GetTempPath(), "*soxProcess_AutoEQ_temp.wav"));
        }

        [Fact]
        public void ProcessOfAMissingInputReturnsSoxsErrorAndWritesNothing()
        {
            var folder = TestAudio.NewFolder();
            var output = Path.Combine(folder, "soxMissing_AutoEQ.wav");

            // Instead of throwing, Process returns sox's messages, and these name the missing
            // input.
            var lines = processor.Process(Path.Combine(folder, "soxMissing.ogg"), output, "");

            Assert.Contains(lines, line => line.Contains("soxMissing.ogg"));
            Assert.False(File.Exists(output));
        }
    }
}
