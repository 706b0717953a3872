/*
 * Platform clipboard that copies given text or clears its contents.
 */
namespace IxdeTia
{
    public interface IClipboard
    {
        void Copy(string text);
        void Clear();
    }
}
