using System.Diagnostics;

namespace AutoEqDrop.Tests
{
    /// <summary>
    /// Makes a temporary folder and one-second tones in it with sox.
    /// </summary>
    internal static class TestAudio
    {
        public static string NewFolder()
        {
            return Directory.CreateTempSubdirectory("AutoEqDropTest").FullName;
        }

        public static string Make(string folder, string fileName)
        {
            var path = Path.Combine(folder, fileName);
            using (var sox = Process.Start("sox", new[] { "-n", "-r", "44100", "-c", "2", path, "synth", "1", "sine", "440" }))
            {
                sox.WaitForExit();
            }
            return path;
        }
    }
}
