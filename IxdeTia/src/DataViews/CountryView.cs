/*
 * Supplies country names for pickers. They are loaded from the Country table and cached in a
 * static list. Names in a fixed shortlist come first and all others after, each group sorted
 * alphabetically.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxdeTia.Extensions;

namespace IxdeTia.DataViews
{
    public class CountryView : BaseView
    {
        #region Public properties

        public String Description { get; set; }

        #endregion Public properties

        private static List<string> all;
        public static List<string> All
        {
            get
            {
                // The cache is rebuilt when it is null or empty, so assigning an empty list
                // through the setter forces a reload on the next read.
                if (all.IsNull() || all.Count == 0)
                {
                    // i.e. go through the list and get only top items first.
                    string[] defaults = { "United Kingdom", "United States", "France", "Italy", "Germany", "Spain",
                        "Portugal", "Austria", "Japan"
                        };
                    // A name gets group 0 if it is in the shortlist and 1 otherwise; e.g. Spain,
                    // Brazil and France come out as France, Spain, Brazil.
                    all = App.Workunit.BaseRepository<Data.Entities.Country>().GetAll()
                        .Select(it => new Sort<string>
                        {
                            Item = it.Description,
                            Order = defaults.Contains(it.Description) ? 0 : 1
                        })
                        .OrderBy(it => it.Order)
                        .ThenBy(it => it.Item)
                        .Select(it => it.Item)
                        .ToList();
                }

                return all;
            }
            set
            {
                all = value;
            }
        }

        /// <summary>
        /// Pairs an item with its sort group for the ordering above.
        /// </summary>
        private class Sort<T>
        {
            public T Item { get; set; }
            public int Order { get; set; }
        }
    }
}
