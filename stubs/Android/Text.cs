// Stand-in for Mono.Android's Android.Text and Android.Text.Style namespaces.
namespace Android.Text
{
    using System;
    using System.Collections.Generic;

    [Flags]
    public enum InputTypes
    {
        Null = 0
    }

    public enum SpanTypes
    {
        ExclusiveExclusive = 33
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after) { Text = text; Start = start; BeforeCount = before; AfterCount = after; }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class SpannableStringBuilder : Java.Lang.Object, Java.Lang.ICharSequence
    {
        readonly string text;
        readonly List<(Java.Lang.Object What, int Start, int End, SpanTypes Flags)> spans = new List<(Java.Lang.Object, int, int, SpanTypes)>();

        public SpannableStringBuilder(string text) { this.text = text; }

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            // Throws .NET's IndexOutOfRangeException with one message for every bad range; Android
            // throws Java's IndexOutOfBoundsException and words a start after the end differently.
            if (start < 0 || end > text.Length || start > end) throw new IndexOutOfRangeException($"setSpan ({start} ... {end}) ends beyond length {text.Length}");
            spans.Add((what, start, end, flags));
        }

        public override string ToString() => text;
    }
}

namespace Android.Text.Style
{
    public class SuperscriptSpan : Java.Lang.Object
    {
    }

    public class RelativeSizeSpan : Java.Lang.Object
    {
        public RelativeSizeSpan(float proportion) { SizeChange = proportion; }

        public float SizeChange { get; }
    }
}
