using System.Collections.Generic;

namespace AutoEqDrop
{
    /// <summary>
    /// A processor that equalizes the files it supports into a wave file.
    /// </summary>
    public interface IProcessor
    {
        string DisplayName { get; }

        bool IsInstalled { get; }

        bool SupportsExtension(string filename);

        IList<string> Process(string inputFilename, string outputFilename, string commandLineArguments);
    }
}
