/*
 * Reads the installed Internet Explorer version from the local machine registry, preferring
 * svcVersion over Version. The major version is taken from the first dot-separated part of that
 * string, with 0 standing for unknown.
 */
using System;
using Microsoft.Win32;

namespace NorvoVo.Views.Init
{
    /// <summary>
    /// This class is used to check IE version.
    /// </summary>
    public static class IEVersionHelper
    {
        /// <summary>
        /// Gets the installed Internet Explorer display version.
        /// </summary>
        /// <remarks>http://msdn.microsoft.com/en-us/library/ie/dn164187.aspx</remarks>
        public static string InternetExplorerVersion
        {
            get
            {
                try
                {
                    using (RegistryKey registryKey =
                        Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer"))
                    {
                        // A missing key leaves registryKey null, and a non-string value fails the
                        // cast; both throw, and the catch turns either failure into null.
                        return (string)(registryKey.GetValue("svcVersion") ?? registryKey.GetValue("Version"));
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets the installed Internet Explorer major version.
        /// </summary>
        public static int InternetExplorerMajorVersion
        {
            get
            {
                var ieVersion = InternetExplorerVersion;
                if (!String.IsNullOrWhiteSpace(ieVersion))
                {
                    var parse = ieVersion.Split('.');
                    int ver;
                    // For example, "11.0.9600" gives 11; a null, blank or non-numeric leading part
                    // falls through to 0.
                    if (parse.Length > 0 && int.TryParse(parse[0], out ver))
                    {
                        return ver;
                    }
                }

                return 0;
            }
        }
    }
}
