// Stand-in for Mono.Android's Android.Util namespace.
namespace Android.Util
{
    public interface IAttributeSet
    {
    }

    // Android units (TypedValue.COMPLEX_UNIT_*).
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1
    }

    // Starts as the stand-in device's screen (the one Display.GetMetrics reports): 1080 x 1920 px at density 3.
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 3f;
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
    }

    public class TypedValue : Java.Lang.Object
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Px: return value;
                case ComplexUnitType.Dip: return value * metrics.Density;
                default: return 0;
            }
        }
    }
}
