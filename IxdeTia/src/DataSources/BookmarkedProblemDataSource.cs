/*
 * Provides one shared data source for bookmarked problems. It reuses all of DataSourceBase's
 * filtering and paging and starts with the recent-problems list as its selected list.
 */
using IxdeTia.Extensions;
using IxdeTia.Shared;

namespace IxdeTia.DataSources
{
    public class BookmarkedProblemDataSource : DataSourceBase
    {
        private static BookmarkedProblemDataSource instance;
        private static object SyncRoot { get; } = new object();
        public static BookmarkedProblemDataSource Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (instance == null)
                            instance = new BookmarkedProblemDataSource();
                    }
                }
                return instance;
            }
        }

        public BookmarkedProblemDataSource()
        {
            // The queries are built first. Whether the list name sticks depends on the
            // SelectedList setter's rule for CurrentFilterState, which this constructor does not
            // set.
            this.ResetDefaultQueries();
            this.SelectedList = AppSettings.RecentProblemListName;
        }
    }

}
