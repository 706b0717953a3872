/*
 * Platform sharing of a text message together with an image file path.
 */
namespace IxdeTia
{
    public interface ISocialSystem
    {
        void Share(string message, string imagePath);
    }
}
