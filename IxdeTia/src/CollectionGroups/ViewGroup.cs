/*
 * A bindable, observable list whose items are ExpandableCollection<T> groups.
 */
using IxdeTia.Helpers;

namespace IxdeTia.CollectionGroups
{
	public class ViewGroup<T> : System.Collections.ObjectModel.ObservableCollection<ExpandableCollection<T>>
	{
		public ViewGroup() : base()
		{
		}
	}
}
