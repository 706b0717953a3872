/*
 * Empty subclass giving an ExpandableCollection of ContactView its own group type.
 */
namespace IxdeTia.ViewModels
{
    using DataViews;
    using Extensions;
    using Helpers;
    using Shared;

    public class MoonBoardContactGroup : ExpandableCollection<ContactView>
    {
        public MoonBoardContactGroup()
        {
        }
    }
}
