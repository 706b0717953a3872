/*
 * Makes sure a MoonBoard folder exists in the shared Pictures directory of external storage.
 * Mkdirs also creates any missing parent folders, and nothing is done when the folder already
 * exists.
 */
using IOFile = Java.IO.File;
using Android.OS;
using Android.Widget;

[assembly: Xamarin.Forms.Dependency(typeof(IxdeTia.Helpers.MediaHelper))]
namespace IxdeTia.Helpers
{

    public class MediaHelper : IMedia
    {
        
        public void CreateMoonBoardMediaFolder()
        {
            
            using (var path = new IOFile(Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures), "MoonBoard"))
            {
                var p = path.Path;
                if (!path.Exists())
                {
                    path.Mkdirs();
                }
            }

        }
    }
}
