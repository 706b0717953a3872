/*
 * Shares an image through Android's app chooser; it is registered as the Xamarin.Forms dependency
 * for ISocialSystem. The image is looked up by name in a "MoonBoard" folder under the public
 * Pictures directory, which is created if it is absent. The URI scheme depends on the Android
 * version.
 */
using System;
using Android.Net;
using Android.Support.V4.Content;
using Android.Content;
using Environment = Android.OS.Environment;
using Android.OS;
using Java.IO;

[assembly: Xamarin.Forms.Dependency(typeof(IxdeTia.DroidSocial))]
namespace IxdeTia
{
    public class DroidSocial : ISocialSystem
    {
        public void Share(string message, string imageName)
        {
            using (File dir = new File(Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures), "MoonBoard"))
            {
                var root = dir.Path;

                if (!dir.Exists())
                {
                    // Mkdirs also creates any missing parent directories.
                    dir.Mkdirs();
                }

                var filePath = System.IO.Path.Combine(root, imageName);

                using (var intent = new Intent(Intent.ActionSend))
                {
                    //pattern for fileprovider>API24
                    if ((int)Build.VERSION.SdkInt >= 24)
                    {
                        File newFile = new File(filePath);
                        // The authority is the package name plus ".provider". FileProvider throws
                        // if no provider declared with that authority covers this path.
                        Android.Net.Uri photoURI = FileProvider.GetUriForFile(MainActivity.AppContext,
                                                            MainActivity.AppContext.PackageName
                                                            + ".provider", newFile);

                        intent.SetType("image/*");
                        intent.PutExtra(Intent.ExtraStream, photoURI);
                        // These grants let the receiving app open the content URI without storage
                        // permissions of its own.
                        intent.AddFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
                    }
                    else
                    {
                        var uri = Android.Net.Uri.Parse("file://" + filePath);
                        intent.SetType("image/jpeg");
                        intent.PutExtra(Intent.ExtraStream, uri);
                    }
                    // The message only becomes part of the chooser's title. No text extra is
                    // attached to the intent.
                    MainActivity.AppMainActivity.StartActivity(Intent.CreateChooser(intent, "Share " + message));
                }
            }
        }
    }
}
