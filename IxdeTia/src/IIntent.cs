/*
 * Platform hook that launches another app by its package name.
 */
namespace IxdeTia
{
    public interface IIntent
    {
        void Launch(string package);
    }
}
