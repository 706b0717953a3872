/*
 * Reports progress as a message plus Done out of Total items.
 */
using System;

namespace IxdeTia.Helpers
{
    public class ProgressEventArgs : EventArgs
    {
        public String Message { get; set; }
        public int Total { get; set; }
        public int Done { get; set; }
    }
}
