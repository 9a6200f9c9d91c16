using System;
using System.IO;
using System.Linq;

namespace AutoEqDrop
{
    public abstract class ProcessorBase
    {
        protected bool _isInstalled;

        protected string[] SupportedExtensions { get; set; }

        public bool IsInstalled => _isInstalled;

        /// <summary>
        /// True when the file's extension is one of SupportedExtensions, ignoring case.
        /// </summary>
        protected bool CheckFilenameExtension(string filename)
        {
            return SupportedExtensions.Contains(Path.GetExtension(filename), StringComparer.InvariantCultureIgnoreCase);
        }
    }
}
