/*
 * Lets a view state whether it is currently expanded or collapsed.
 */
namespace IxdeTia.UI
{
    public interface IExpandable
    {
        bool IsExpanded { get; set; }
    }
}
