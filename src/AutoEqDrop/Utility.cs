/*
 * Runs external programs and converts a WAV file to mp3, m4a/aac or flac. ConvertWaveToFormat
 * tries a list of encoders in order and stops at the first one that leaves an output file. It then
 * deletes the input. RunCommand goes through cmd.exe and returns the output lines. RunExecutable
 * starts a program directly and discards its output. Success is judged only by the size of the
 * output file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace AutoEqDrop
{
    public static class Utility
    {
        /// <summary>
        /// The command follows /C, so cmd.exe parses it and exits afterwards; a failure to start
        /// cmd.exe is not caught here.
        /// </summary>
        public static IList<string> RunCommand(string commandToRun)
        {
            using (var process = new Process
            {
                StartInfo =
                {
                    Arguments = "/C " + commandToRun,
                    FileName = @"cmd.exe",
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true,
                    UseShellExecute = false
                }
            })
            {
                process.Start();
                // Reading standard error in the background while standard output is read keeps
                // either pipe from filling and blocking the child.
                var errorReader = process.StandardError.ReadToEndAsync();

                var output = process.StandardOutput.ReadToEnd().Replace("\r", "");
                process.WaitForExit();
                // A blank standard output falls back to the error text, such as the shell's
                // message for an unknown command.
                if (string.IsNullOrWhiteSpace(output))
                {
                    output = errorReader.Result.Replace("\r", "");
                }

                return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        /// A program that cannot be started throws Win32Exception, and the method returns quietly;
        /// callers check the output file instead.
        /// </summary>
        private static void RunExecutable(string fileName, string arguments)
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
                catch (Win32Exception)
                {
                    return;
                }

                var errorReader = process.StandardError.ReadToEndAsync();
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // The error read is awaited so it finishes before the process is disposed.
                errorReader.Wait();
            }
        }

        public static bool FileExistsAndHasContents(string filename, long minimumByteSize = 0)
        {
            // The size must be strictly greater than minimumByteSize, so with the default of 0 an
            // empty file counts as missing.
            return File.Exists(filename) && new FileInfo(filename).Length > minimumByteSize;
        }

        public static void TryDeleteFile(string filename)
        {
            try
            {
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public static void ConvertWaveToFormat(string inputFilename, string outputFilename, string outputFormat)
        {
            // Exits quietly when the input is missing or empty, or when both names are the same
            // exact string.
            if (!FileExistsAndHasContents(inputFilename) || inputFilename.Equals(outputFilename)) return;

            string[][] cmds = null;

            // Formats are matched case-insensitively; "m4a" and "aac" share a list, and any other
            // format leaves cmds null.
            if(outputFormat.Equals("mp3", StringComparison.InvariantCultureIgnoreCase))
            {
                cmds = new[]
                {
                    new[] { "lame", $"-q 1 --quiet -b 224 \"{inputFilename}\" \"{outputFilename}\"" }, // Works with Lame alone for mp3 format.
                    new[] { "ffmpeg", $"-v 8 -i \"{inputFilename}\" -y -vn -ab 224000 \"{outputFilename}\"" }, // Works with ffmpeg alone for mp3 format.
                    new[] { "sox", $"\"{inputFilename}\" -r 44100 -C 224 \"{outputFilename}\"" } // Works with Sox, but causes speed issues unless the file is preconverted.
                };
            }
            else if (outputFormat.Equals("m4a", StringComparison.InvariantCultureIgnoreCase) || outputFormat.Equals("aac", StringComparison.InvariantCultureIgnoreCase))
            {
                cmds = new[]
                {
                    new[] { "ffmpeg", $"-v 8 -i \"{inputFilename}\" -y -vn -osr 44100 -ab 192000 \"{outputFilename}\"" },
                    new[] { "faac", $"-v0 -q 500 --overwrite -o \"{outputFilename}\" \"{inputFilename}\"" }
                };
            }
            else if(outputFormat.Equals("flac", StringComparison.InvariantCultureIgnoreCase))
            {
                cmds = new[]
                {
                    new[] { "flac", $"-8 -s -f -o \"{outputFilename}\" \"{inputFilename}\"" },
                    new[] { "ffmpeg", $"-v 8 -i \"{inputFilename}\" -y -vn \"{outputFilename}\"" },
                    new[] { "sox", $"\"{inputFilename}\" \"{outputFilename}\"" }
                };
            }

            if (cmds == null)
            {
                return;
            }

            // Deleting the old output first keeps a leftover file from passing the size check.
            TryDeleteFile(outputFilename);

            foreach (var cmd in cmds)
            {
                RunExecutable(cmd[0], cmd[1]);
                // An output over 1000 bytes counts as success, so later encoders are skipped and
                // the input is removed; if every encoder fails, the input is kept.
                if (FileExistsAndHasContents(outputFilename, 1000))
                {
                    TryDeleteFile(inputFilename);
                    return;
                }
            }
        }
    }
}
