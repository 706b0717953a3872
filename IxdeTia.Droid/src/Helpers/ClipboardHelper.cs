using Android.Content;

[assembly: Xamarin.Forms.Dependency(typeof(IxdeTia.Helpers.ClipboardHelper))]
namespace IxdeTia.Helpers
{
    /// <summary>
    /// Puts plain text on the Android clipboard; Clear replaces the clip with an empty one, which
    /// works on every API level (ClearPrimaryClip needs API 28).
    /// </summary>
    public class ClipboardHelper : IClipboard
    {
        public void Copy(string text)
        {
            var clipboard = (ClipboardManager)MainActivity.AppContext.GetSystemService(Context.ClipboardService);
            clipboard.PrimaryClip = ClipData.NewPlainText("text", text);
        }

        public void Clear()
        {
            var clipboard = (ClipboardManager)MainActivity.AppContext.GetSystemService(Context.ClipboardService);
            clipboard.PrimaryClip = ClipData.NewPlainText("", "");
        }
    }
}
