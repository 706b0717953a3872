/*
 * Named, expandable observable collection of location views, seeded from the sequence given to the
 * constructor.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using IxdeTia.Data.Entities;
using IxdeTia.Extensions;
using IxdeTia.UI;

namespace IxdeTia.DataViews
{
    public class MoonHoldsetView: ObservableCollection<LocationView>, IExpandable
    {
        public bool IsExpanded { get; set; }
        public string Name { get; set; }
        public MoonHoldsetView(IEnumerable<LocationView> items):base(items)
        {
        }
    }
}
