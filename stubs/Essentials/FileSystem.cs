// Stand-in for Xamarin.Essentials' FileSystem (its netstandard build only throws): the app's data
// folder is a folder of its own under this user's local application data.
namespace Xamarin.Essentials
{
    using System;
    using System.IO;

    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "IxdeTia");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }
    }
}
