// Stand-in for the ImageCircle plugin's Android part: Init only links the renderer in, so it does nothing.
namespace ImageCircle.Forms.Plugin.Droid
{
    public class ImageCircleRenderer
    {
        public static void Init() { }
    }
}
