namespace AutoEqDrop
{
    /// <summary>
    /// The [MAIN] section of AutoEqDrop.ini.
    /// </summary>
    public class Settings : IniFile.ConfigurationObject
    {
        /// <summary>
        /// Passed to AutoEQ.exe before the input and output wave files.
        /// </summary>
        public string CommandLineArguments { get; set; } = "";

        /// <summary>
        /// mp3, m4a, aac or flac; any other format keeps the equalized wave.
        /// </summary>
        public string OutputFormat { get; set; } = "mp3";
    }
}
