/*
 * An observable list that also carries a group key, a group name and an expanded flag, for grouped
 * views through IExpandable. Setting any of these three raises no change notification.
 */
using System.Collections.Generic;
using IxdeTia.UI;
using System.Collections.ObjectModel;

namespace IxdeTia.Helpers
{
    public class ExpandableCollection<T> : ObservableCollection<T>, IExpandable
    {
        public string Key { get; set; }

        public string GroupName { get; set; }

        public bool IsExpanded { get; set; }

        // Use standard ObservableCollection<T> constructors:
        public ExpandableCollection() { }
        public ExpandableCollection(IEnumerable<T> items) : base(items) { }
    }
}
