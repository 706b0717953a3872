/*
 * A name and an integer value, both set through the constructor.
 */
using System;

namespace IxdeTia.Helpers
{
    public class ChartView
    {
        public string Name { get; set; }
        public int Value { get; set; }
        public ChartView(String name, int value)
        {
            Name = name;
            Value = value;
        }
    }
}
