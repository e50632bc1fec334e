// Stand-in for Xamarin.Essentials.FileSystem (not usable here): only the members RENBEMEX calls.
// The app data folder is $RENBEMEX_DATA_DIR when set, else <LocalApplicationData>/RENBEMEX; it is created when missing.
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        internal const string DataDirectoryVariable = "RENBEMEX_DATA_DIR";

        /// <summary>
        /// Read on every access, so a test can point a process at its own folder before the first call.
        /// </summary>
        public static string AppDataDirectory
        {
            get
            {
                var directory = Environment.GetEnvironmentVariable(DataDirectoryVariable);
                if (string.IsNullOrWhiteSpace(directory))
                {
                    var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);

                    // With no home folder (HOME unset) there is no local application data; the temp folder stands in.
                    if (string.IsNullOrEmpty(local))
                    {
                        local = Path.GetTempPath();
                    }

                    directory = Path.Combine(local, "RENBEMEX");
                }

                directory = Path.GetFullPath(directory);
                Directory.CreateDirectory(directory);
                return directory;
            }
        }
    }
}
