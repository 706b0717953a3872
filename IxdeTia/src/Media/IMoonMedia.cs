/*
 * Platform audio that is initialized first and then plays a beep or an end beep.
 */
namespace IxdeTia.Media
{
    public interface IMoonMedia
    {
        void Initialize();
        void PlayEndBeep();
        void PlayBeep();
    }
}
