using System.Collections.Generic;
using System.Linq;
using IxdeTia.Extensions;

namespace IxdeTia.Helpers
{
    /// <summary>
    /// SQL text shared by the problem queries.
    /// </summary>
    public static class DatabaseHelper
    {
        /// <summary>
        /// Join for the slot right after "problem p" (or "myproblem p" with forMyProblems) that
        /// keeps only problems whose holdsets are all among the holdsets chosen for the climber's
        /// board, less the excluded ones; a problem with no holdset links is kept. The ids are
        /// local holdset ids written into the text as numbers, because the callers run the query
        /// with no arguments or with arguments for placeholders that come later. For example,
        /// board holdsets [1,2,3] with [2] excluded give
        /// " inner join (select 1) hsf on p.id not in (select problemid from problemtoholdset where holdsetid not in (1,3)) ".
        /// </summary>
        public static string GetSetupSql(List<int> excludeHoldsets, bool forMyProblems = false)
        {
            var linkTable = forMyProblems ? "myproblemtoholdset" : "problemtoholdset";
            var holdsetIds = App.MyMoonboard.Holdsets
                .Select(it => it.Id)
                .Where(id => excludeHoldsets.IsNull() || !excludeHoldsets.Contains(id));

            return $" inner join (select 1) hsf on p.id not in (select problemid from {linkTable} where holdsetid not in ({string.Join(",", holdsetIds)})) ";
        }
    }
}
