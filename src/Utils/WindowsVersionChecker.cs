/*
 * Answers the OS questions behind the Media Feature Pack dialog. Both methods are virtual so that
 * tests can override them.
 */
using System;
using System.IO;

namespace NorvoVo.Utils
{
    public class WindowsVersionChecker
    {
        public virtual bool IsWin7()
        {
            Version version = Environment.OSVersion.Version;
            // Version 6.1 is Windows 7.
            return version.Major == 6 && version.Minor == 1;
        }

        /// <summary>
        /// Windows N エディションにはMedia Foundation（mfplat.dll）がない。
        /// </summary>
        public virtual bool IsMediaFeaturePackMissing()
        {
            return !File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "mfplat.dll"));
        }
    }
}
