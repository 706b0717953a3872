/*
 * Three string comparers. The first two order grade strings by their position in GradeView.All or
 * GradeView.AllGrades. TryComparer orders try types by the value each one maps to in
 * LogbookEntryView.TryTypes.
 */
using IxdeTia.DataViews;
using System.Collections.Generic;

namespace IxdeTia.Comparers
{
    public class GradeComparer : IComparer<string>
    {

        public int Compare(string x, string y)
        {
            return GradeView.All.IndexOf(x).CompareTo(GradeView.All.IndexOf(y));
        }
    }

    public class AllGradeComparer : IComparer<string>
    {

        public int Compare(string x, string y)
        {
            return GradeView.AllGrades.IndexOf(x).CompareTo(GradeView.AllGrades.IndexOf(y));
        }
    }

    public class TryComparer : IComparer<string>
    {

        public int Compare(string x, string y)
        {
            return LogbookEntryView.TryTypes[x].CompareTo(LogbookEntryView.TryTypes[y]);
        }
    }
}
