// Stand-in for Syncfusion's SfChart for Xamarin.Forms (not served here): a plain Forms view that
// holds the chart's axes, series, title, legend and behaviours as bindable properties and draws
// nothing. SaveAsImage writes a blank image of the chart's size, as the Android build saves one.
namespace Syncfusion.SfChart.XForms
{
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using Xamarin.Forms;

    public class SfChart : View
    {
        public static readonly BindableProperty PrimaryAxisProperty = Child(nameof(PrimaryAxis), typeof(ChartAxis));
        public static readonly BindableProperty SecondaryAxisProperty = Child(nameof(SecondaryAxis), typeof(ChartAxis));
        public static readonly BindableProperty TitleProperty = Child(nameof(Title), typeof(ChartTitle));
        public static readonly BindableProperty LegendProperty = Child(nameof(Legend), typeof(ChartLegend));
        public static readonly BindableProperty SeriesProperty = Children(nameof(Series), typeof(ChartSeriesCollection), () => new ChartSeriesCollection());
        public static readonly BindableProperty ChartBehaviorsProperty = Children(nameof(ChartBehaviors), typeof(ChartBehaviorCollection), () => new ChartBehaviorCollection());

        public ChartAxis PrimaryAxis { get => (ChartAxis)GetValue(PrimaryAxisProperty); set => SetValue(PrimaryAxisProperty, value); }
        public ChartAxis SecondaryAxis { get => (ChartAxis)GetValue(SecondaryAxisProperty); set => SetValue(SecondaryAxisProperty, value); }
        public ChartTitle Title { get => (ChartTitle)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public ChartLegend Legend { get => (ChartLegend)GetValue(LegendProperty); set => SetValue(LegendProperty, value); }
        public ChartSeriesCollection Series { get => (ChartSeriesCollection)GetValue(SeriesProperty); set => SetValue(SeriesProperty, value); }
        public ChartBehaviorCollection ChartBehaviors { get => (ChartBehaviorCollection)GetValue(ChartBehaviorsProperty); set => SetValue(ChartBehaviorsProperty, value); }

        /// <summary>
        /// As on Android: the image goes to the given path under the device's Pictures folder, the
        /// chart's size in pixels. Nothing is drawn here, so it is blank.
        /// </summary>
        public void SaveAsImage(string filename)
        {
            var pictures = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryPictures).Path;
            var path = System.IO.Path.Combine(pictures, filename);
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            var density = global::Android.App.Application.Context.Resources.DisplayMetrics.Density;
            using var image = global::Android.Graphics.Bitmap.CreateBitmap((int)(Width * density), (int)(Height * density), global::Android.Graphics.Bitmap.Config.Argb8888);
            using var stream = System.IO.File.Create(path);
            image.Compress(global::Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, stream);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Adopt(PrimaryAxis);
            Adopt(SecondaryAxis);
            Adopt(Title);
            Adopt(Legend);
            foreach (var series in Series)
                Adopt(series);
            foreach (var behavior in ChartBehaviors)
                Adopt(behavior);
        }

        // Axes, series, title, legend and behaviours bind against the chart's binding context.
        void Adopt(object child)
        {
            if (child is BindableObject bindable)
                SetInheritedBindingContext(bindable, BindingContext);
        }

        static BindableProperty Child(string name, System.Type type) =>
            BindableProperty.Create(name, type, typeof(SfChart), null,
                propertyChanged: (chart, oldValue, newValue) => ((SfChart)chart).Adopt(newValue));

        static BindableProperty Children(string name, System.Type type, System.Func<IList> create) =>
            BindableProperty.Create(name, type, typeof(SfChart), null,
                propertyChanged: (chart, oldValue, newValue) => ((SfChart)chart).Watch((IList)newValue),
                defaultValueCreator: chart =>
                {
                    var list = create();
                    ((SfChart)chart).Watch(list);
                    return list;
                });

        void Watch(IList list)
        {
            if (list == null)
                return;
            foreach (var item in list)
                Adopt(item);
            ((INotifyCollectionChanged)list).CollectionChanged += (sender, e) =>
            {
                if (e.NewItems != null)
                    foreach (var item in e.NewItems)
                        Adopt(item);
            };
        }
    }

    public class ChartSeriesCollection : ObservableCollection<ChartSeries>
    {
    }

    public class ChartBehaviorCollection : ObservableCollection<ChartBehavior>
    {
    }

    public abstract class ChartAxis : BindableObject
    {
        public static readonly BindableProperty LabelRotationAngleProperty = BindableProperty.Create(nameof(LabelRotationAngle), typeof(double), typeof(ChartAxis), 0d);

        public double LabelRotationAngle { get => (double)GetValue(LabelRotationAngleProperty); set => SetValue(LabelRotationAngleProperty, value); }
    }

    public class CategoryAxis : ChartAxis
    {
        public static readonly BindableProperty IntervalProperty = BindableProperty.Create(nameof(Interval), typeof(double), typeof(CategoryAxis), double.NaN);

        public double Interval { get => (double)GetValue(IntervalProperty); set => SetValue(IntervalProperty, value); }
    }

    public class NumericalAxis : ChartAxis
    {
        public static readonly BindableProperty IntervalProperty = BindableProperty.Create(nameof(Interval), typeof(double), typeof(NumericalAxis), double.NaN);
        public static readonly BindableProperty MinimumProperty = BindableProperty.Create(nameof(Minimum), typeof(double), typeof(NumericalAxis), double.NaN);
        public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double), typeof(NumericalAxis), double.NaN);

        public double Interval { get => (double)GetValue(IntervalProperty); set => SetValue(IntervalProperty, value); }
        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
    }

    /// <summary>
    /// ItemsSource and the X and Y binding paths are only stored and never read, so no points are
    /// plotted, whereas SfChart plots one per item.
    /// </summary>
    public abstract class ChartSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ChartSeries), null);
        public static readonly BindableProperty XBindingPathProperty = BindableProperty.Create(nameof(XBindingPath), typeof(string), typeof(ChartSeries), null);
        public static readonly BindableProperty YBindingPathProperty = BindableProperty.Create(nameof(YBindingPath), typeof(string), typeof(ChartSeries), null);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(ChartSeries), Color.Default);
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(ChartSeries), Color.Default);
        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(nameof(StrokeWidth), typeof(double), typeof(ChartSeries), 0d);
        /// <summary>
        /// This flag only stores a value. No tooltip ever appears here, whereas SfChart shows one
        /// for a tapped point when it is true.
        /// </summary>
        public static readonly BindableProperty EnableTooltipProperty = BindableProperty.Create(nameof(EnableTooltip), typeof(bool), typeof(ChartSeries), false);
        /// <summary>
        /// This flag only stores a value. The series is never animated here, whereas SfChart
        /// animates it on load when this is true.
        /// </summary>
        public static readonly BindableProperty EnableAnimationProperty = BindableProperty.Create(nameof(EnableAnimation), typeof(bool), typeof(ChartSeries), false);
        public static readonly BindableProperty TooltipTemplateProperty = BindableProperty.Create(nameof(TooltipTemplate), typeof(DataTemplate), typeof(ChartSeries), null);
        public static readonly BindableProperty DataMarkerProperty = BindableProperty.Create(nameof(DataMarker), typeof(ChartDataMarker), typeof(ChartSeries), null,
            propertyChanged: (series, oldValue, newValue) =>
            {
                if (newValue is ChartDataMarker marker)
                    SetInheritedBindingContext(marker, series.BindingContext);
            });

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string XBindingPath { get => (string)GetValue(XBindingPathProperty); set => SetValue(XBindingPathProperty, value); }
        public string YBindingPath { get => (string)GetValue(YBindingPathProperty); set => SetValue(YBindingPathProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public Color StrokeColor { get => (Color)GetValue(StrokeColorProperty); set => SetValue(StrokeColorProperty, value); }
        public double StrokeWidth { get => (double)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }
        public bool EnableTooltip { get => (bool)GetValue(EnableTooltipProperty); set => SetValue(EnableTooltipProperty, value); }
        public bool EnableAnimation { get => (bool)GetValue(EnableAnimationProperty); set => SetValue(EnableAnimationProperty, value); }
        public DataTemplate TooltipTemplate { get => (DataTemplate)GetValue(TooltipTemplateProperty); set => SetValue(TooltipTemplateProperty, value); }
        public ChartDataMarker DataMarker { get => (ChartDataMarker)GetValue(DataMarkerProperty); set => SetValue(DataMarkerProperty, value); }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (DataMarker != null)
                SetInheritedBindingContext(DataMarker, BindingContext);
        }
    }

    public class ColumnSeries : ChartSeries
    {
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(double), typeof(ColumnSeries), 0.8d);
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(ColumnSeries), 0d);

        public double Width { get => (double)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public double Spacing { get => (double)GetValue(SpacingProperty); set => SetValue(SpacingProperty, value); }
    }

    public class StackingColumnSeries : ChartSeries
    {
    }

    public class ChartDataMarker : BindableObject
    {
        public static readonly BindableProperty ShowLabelProperty = BindableProperty.Create(nameof(ShowLabel), typeof(bool), typeof(ChartDataMarker), true);

        public bool ShowLabel { get => (bool)GetValue(ShowLabelProperty); set => SetValue(ShowLabelProperty, value); }
    }

    public class ChartTitle : BindableObject
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ChartTitle), null);
        public static readonly BindableProperty FontProperty = BindableProperty.Create(nameof(Font), typeof(Font), typeof(ChartTitle), default(Font));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        [TypeConverter(typeof(FontTypeConverter))]
        public Font Font { get => (Font)GetValue(FontProperty); set => SetValue(FontProperty, value); }
    }

    public class ChartLegend : BindableObject
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(ChartLegend), false);

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
    }

    public abstract class ChartBehavior : BindableObject
    {
    }

    /// <summary>
    /// The flags are only stored. No gesture zooms or pans this chart, whereas SfChart's behaviour
    /// zooms and pans the plot area.
    /// </summary>
    public class ChartZoomPanBehavior : ChartBehavior
    {
        public static readonly BindableProperty EnableZoomingProperty = BindableProperty.Create(nameof(EnableZooming), typeof(bool), typeof(ChartZoomPanBehavior), true);
        public static readonly BindableProperty EnablePanningProperty = BindableProperty.Create(nameof(EnablePanning), typeof(bool), typeof(ChartZoomPanBehavior), true);
        public static readonly BindableProperty EnableDoubleTapProperty = BindableProperty.Create(nameof(EnableDoubleTap), typeof(bool), typeof(ChartZoomPanBehavior), true);
        public static readonly BindableProperty EnableSelectionZoomingProperty = BindableProperty.Create(nameof(EnableSelectionZooming), typeof(bool), typeof(ChartZoomPanBehavior), false);

        public bool EnableZooming { get => (bool)GetValue(EnableZoomingProperty); set => SetValue(EnableZoomingProperty, value); }
        public bool EnablePanning { get => (bool)GetValue(EnablePanningProperty); set => SetValue(EnablePanningProperty, value); }
        public bool EnableDoubleTap { get => (bool)GetValue(EnableDoubleTapProperty); set => SetValue(EnableDoubleTapProperty, value); }
        public bool EnableSelectionZooming { get => (bool)GetValue(EnableSelectionZoomingProperty); set => SetValue(EnableSelectionZoomingProperty, value); }
    }

    /// <summary>
    /// Border, colour and duration are only stored, since this stub shows no tooltip at all.
    /// </summary>
    public class ChartTooltipBehavior : ChartBehavior
    {
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(ChartTooltipBehavior), 0d);
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(ChartTooltipBehavior), Color.Default);
        public static readonly BindableProperty DurationProperty = BindableProperty.Create(nameof(Duration), typeof(int), typeof(ChartTooltipBehavior), 0);

        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public int Duration { get => (int)GetValue(DurationProperty); set => SetValue(DurationProperty, value); }
    }
}
