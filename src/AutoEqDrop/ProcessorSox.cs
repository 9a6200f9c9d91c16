/*
 * Converts an audio file to a temporary WAV with sox, then runs AutoEQ.exe on that WAV to write
 * the output file, and returns both programs' console lines in one list. The constructor runs sox
 * once to set the installed flag. SupportsExtension checks names against the extensions listed
 * there. Process drives the two runs in order through RunProgram, which starts each program
 * directly with no shell.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace AutoEqDrop
{
    // I have this processor here just for testing to evaluate the speed of the other processors relative to Sox processing.
    public class ProcessorSox : ProcessorBase, IProcessor
    {
        public string DisplayName => "Sox";

        public bool SupportsExtension(string filename)
        {
            return CheckFilenameExtension(filename);
        }

        public ProcessorSox()
        {
            // The installed check looks for sox's version banner, e.g. "sox:      SoX v14.4.2".
            var result = Utility.RunCommand("sox --version");
            // If sox is absent, the shell's error text becomes the first line, so the check fails;
            // an empty result stops the check before it indexes.
            _isInstalled = result.Any() && result[0].StartsWith("sox:", System.StringComparison.InvariantCultureIgnoreCase);
            SupportedExtensions = new[] { ".ogg", ".flac", ".aiff", ".aif" };
        }

        public IList<string> Process(string inputFilename, string outputFilename, string commandLineArguments)
        {
            // The temp name depends only on the input's base name, e.g. song.flac gives
            // song_AutoEQ_temp.wav in the temp folder.
            var tempWaveFilePath = System.IO.Path.GetTempPath() + "\\" + System.IO.Path.GetFileNameWithoutExtension(inputFilename) + "_AutoEQ_temp.wav";
            int exitCode;
            var result = RunProgram("sox", "\"" + inputFilename + "\" \"" + tempWaveFilePath + "\"", out exitCode);
            // AutoEQ runs only when sox exits with 0, so a failed start (exit code -1) or a failed
            // conversion skips it, and its lines are added after sox's.
            if (exitCode == 0)
            {
                result = result.Concat(RunProgram("AutoEQ.exe", commandLineArguments + " \"" + tempWaveFilePath + "\" \"" + outputFilename + "\"", out exitCode)).ToList();
            }
            // Runs whether or not AutoEQ ran, and TryDeleteFile ignores any failure.
            Utility.TryDeleteFile(tempWaveFilePath);
            return result;
        }

        private static IList<string> RunProgram(string fileName, string arguments, out int exitCode)
        {
            using (var process = new Process
            {
                StartInfo =
                {
                    Arguments = arguments,
                    FileName = fileName,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                    UseShellExecute = false
                }
            })
            {
                try
                {
                    process.Start();
                }
                catch (Win32Exception ex)
                {
                    exitCode = -1;
                    return new[] { ex.Message };
                }

                // Standard error is drained in the background while standard output is read, so a
                // full pipe cannot stall the child.
                var errorReader = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd().Replace("\r", "");
                process.WaitForExit();
                exitCode = process.ExitCode;
                // Error text is returned only when standard output is blank.
                if (string.IsNullOrWhiteSpace(output))
                {
                    output = errorReader.Result.Replace("\r", "");
                }

                // Carriage returns are removed first, so lines split on '\n' alone and blank lines
                // are dropped.
                return output.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
            }
        }
    }
}
