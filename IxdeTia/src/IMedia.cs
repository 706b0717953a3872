/*
 * Platform hook that creates the folder the app uses for MoonBoard media.
 */
namespace IxdeTia
{
    public interface IMedia
    {
        void CreateMoonBoardMediaFolder();
    }
}
