/*
 * Wraps a date and renders it as a two-digit day, an abbreviated month name and a four-digit year.
 */
using System;

namespace IxdeTia.DataViews
{
    public class DateTimeView
    {
        public DateTime Date { get; set; }
        public string DateAsString { get { return Date.ToString("dd MMM yyyy"); } }
    }
}
