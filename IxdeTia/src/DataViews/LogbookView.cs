/*
 * Entries grouped under one climb date for an expandable list, with the date shown as day,
 * abbreviated month and four-digit year.
 */
using System;
using System.Collections.ObjectModel;
using IxdeTia.UI;

namespace IxdeTia.DataViews
{
    public class LogbookView: ObservableCollection<LogbookEntryView>, IExpandable
    {
        public DateTime DateClimbed
        {
            get;set;
        }
        public string DateClimbedAsString
        {
            get
            {
                return DateClimbed.ToString("dd MMM yyyy");
            }
        }
        public bool IsExpanded
        {
            get;set;
        }
    }
}
