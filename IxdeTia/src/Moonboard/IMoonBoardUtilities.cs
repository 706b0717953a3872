/*
 * Platform check for whether a named render already exists.
 */
namespace IxdeTia.Moonboard
{
    public interface IMoonBoardUtilities
    {
        bool RenderExists(string render);
    }
}
