using System;
using System.IO;

namespace Qualeria.Utilities
{
    public static class FileUtils
    {
        /// <summary>
        /// The folder for temporary and cache files: the CustomTempFolder setting of the user, else of
        /// the machine (Windows registry), else the system's temporary folder.
        /// </summary>
        public static string GetTemporaryFolder()
        {
            string folder = null;
            if ( OperatingSystem.IsWindows() )
            {
                folder = RegistryHelper.GetCurrentUserTemporaryFolder();
                if ( string.IsNullOrEmpty( folder ) )
                {
                    folder = RegistryHelper.GetMachineTemporaryFolder();
                }
            }

            return string.IsNullOrEmpty( folder ) ? Path.GetTempPath() : folder;
        }

        /// <summary>
        /// Appends the exception with a time stamp to Error.log in the application's folder under the
        /// temporary folder. Logging never throws: it is called from catch blocks.
        /// </summary>
        public static void LogError( Exception exception, string application = "Qualeria" )
        {
            try
            {
                var folder = Path.Combine( GetTemporaryFolder(), application );
                Directory.CreateDirectory( folder );
                File.AppendAllText( Path.Combine( folder, "Error.log" ), $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {exception}{Environment.NewLine}" );
            }
            catch ( Exception )
            {
            }
        }
    }
}
