using Android.Content;
using IxdeTia.Shared.Moon;

namespace IxdeTia.Helpers
{
    /// <summary>
    /// Implements IClipboard with no members of its own.
    /// </summary>
    public class ClipboardHelper : IClipboard
    {

    }
}
