/*
 * Tests the encoding of a wave into other formats and how shell command output is captured.
 */
using Xunit;

namespace AutoEqDrop.Tests
{
    public class UtilityTests
    {
        [Theory]
        [InlineData("mp3")]
        [InlineData("m4a")]
        [InlineData("flac")]
        public void ConvertWaveToFormatEncodesTheWaveThenDeletesIt(string format)
        {
            var wave = TestAudio.Make(TestAudio.NewFolder(), "convert.wav");
            // The output has the same name with the target extension, for example convert.mp3.
            var output = Path.ChangeExtension(wave, format);

            Utility.ConvertWaveToFormat(wave, output, format);

            Assert.True(Utility.FileExistsAndHasContents(output, 1000));
            // A successful conversion consumes the source wave.
            Assert.False(File.Exists(wave));
        }

        [Fact]
        public void ConvertWaveToFormatLeavesTheWaveForAnUnknownFormat()
        {
            var wave = TestAudio.Make(TestAudio.NewFolder(), "convert.wav");
            var output = Path.ChangeExtension(wave, "xyz");

            // An unknown format neither writes an output nor deletes the wave, so the equalized
            // wave stays as the result.
            Utility.ConvertWaveToFormat(wave, output, "xyz");

            Assert.True(File.Exists(wave));
            Assert.False(File.Exists(output));
        }

        [Fact]
        public void RunCommandReturnsOutputLinesAndStderrWhenStdoutIsEmpty()
        {
            // The command string uses shell syntax. Each line of stdout becomes one element, and
            // stderr is returned only when stdout is empty.
            Assert.Equal(new[] { "one", "two" }, Utility.RunCommand("echo one; echo two"));
            Assert.Equal(new[] { "oops" }, Utility.RunCommand("echo oops 1>&2"));
        }
    }
}
