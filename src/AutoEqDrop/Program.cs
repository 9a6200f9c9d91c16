/*
 * Equalizes each dropped audio file with the first installed processor that accepts its extension,
 * writes the result as a wave beside the input, and then converts that wave to the configured
 * output format.
 */
using System;
using System.IO;
using System.Linq;

namespace AutoEqDrop
{
    public static class Program
    {
        /// <summary>
        /// The audio files dropped onto the program arrive as its arguments and are taken one after another.
        /// </summary>
        public static void Main(string[] args)
        {
            var settings = new Settings();
            IProcessor[] processors = { new ProcessorSox() };

            foreach (var file in args)
            {
                // Processors are tried in array order, and a file that no processor accepts is
                // reported and skipped so the remaining files still run.
                var processor = processors.FirstOrDefault(p => p.IsInstalled && p.SupportsExtension(file));
                if (processor == null)
                {
                    Console.WriteLine("No installed processor supports " + file);
                    continue;
                }

                Console.WriteLine(processor.DisplayName + ": " + file);
                // The full path gives a relative argument a real folder; for example,
                // C:\music\song.ogg yields C:\music\song_AutoEQ., to which "wav" and then the
                // output format are appended.
                var outputBase = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(file)), Path.GetFileNameWithoutExtension(file) + "_AutoEQ.");
                foreach (var line in processor.Process(file, outputBase + "wav", settings.CommandLineArguments))
                {
                    Console.WriteLine(line);
                }

                // Runs even when Process only returned error lines.
                Utility.ConvertWaveToFormat(outputBase + "wav", outputBase + settings.OutputFormat, settings.OutputFormat);
            }
        }
    }
}
