/*
 * Platform hook that opens the given url through Instagram.
 */
namespace IxdeTia.Helpers
{
    public interface IInstagram
    {
        void Launch(string url);
    }
}
