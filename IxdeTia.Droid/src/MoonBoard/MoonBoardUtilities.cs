/*
 * Checks whether a render image named render plus .jpg exists in the MoonBoard subfolder of the
 * app's local storage; "abc" looks for LocalStorageFolder/MoonBoard/abc.jpg. Any exception while
 * the path is built or checked yields false.
 */
using System.IO;
using Android.App;
using Android.OS;
using IxdeTia.DataViews;
using IxdeTia.Moonboard;

[assembly: Xamarin.Forms.Dependency(typeof(IxdeTia.MoonBoard.MoonBoardUtilities))]
namespace IxdeTia.MoonBoard
{
    public class MoonBoardUtilities : IMoonBoardUtilities
    {
        public bool RenderExists(string render)
        {
            try
            {
                var path = Path.Combine(App.LocalStorageFolder, "MoonBoard", render + ".jpg");
                if (File.Exists(path))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }

            return false;
        }
    }
}
