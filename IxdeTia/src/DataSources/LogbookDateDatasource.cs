/*
 * Exposes the logbook date list through its own singleton but runs no query itself. Count and
 * Query forward to the shared LogbookDatasource instance, so the filter, sort and selected date
 * set there decide the result. Paging arguments pass through unchanged.
 */
using System;
using System.Collections.Generic;
using IxdeTia.Data.Entities;
using IxdeTia.DataViews;
using IxdeTia.Extensions;

namespace IxdeTia.DataSources
{
    public class LogbookDateDatasource
    {
        private static LogbookDateDatasource instance;
        static object syncRoot = new object();

        public static LogbookDateDatasource Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new LogbookDateDatasource();
                        }
                    }
                }

                return instance;
            }
        }

        public int Count => LogbookDatasource.Instance.LogbookCount;

        public DateTime SelectedDate { get; set; }


        public IEnumerable<LogbookSummaryView> Query(int skip, int count)
        {
            return LogbookDatasource.Instance.QueryLogbook(skip, count);
        }
    }
}
