/*
 * Platform check that reports whether animations are turned off.
 */
namespace IxdeTia.Helpers
{
    public interface IAndroidAnimations
    {
        bool AnimationsAreDisabled { get; }
    }
}
