/*
 * Holds one tab's state for MoonTabView and keeps its header in step with it: text, a selected
 * flag, a content view and the header's colour. The constructor creates a MoonTabItemHeader that
 * points back to this item. The change callbacks then push Text and colour onto that header. A
 * selected tab's header shows AppSettings.MoonOrangeColor, and an unselected one shows
 * HeaderTextColor.
 */
using IxdeTia.Extensions;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonTabItem : Grid
    {
        public MoonTabItem()
        {
            // The header keeps a reference back to this item, which MoonTabView's tap handler uses
            // to get from the tapped header to its tab. Creating it here means the text and colour
            // callbacks below find a header to update.
            Header = new MoonTabItemHeader()
            {
                TabItem = this
            };
        }

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(MoonTabItemHeader), null, propertyChanged: OnTextChanged);

        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(MoonTabItem), false, propertyChanged: IsSelectedChanged);

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(MoonTabItem), null, propertyChanged: ContentChanged);

        public static readonly BindableProperty HeaderProperty =
            BindableProperty.Create(nameof(Header), typeof(MoonTabItemHeader), typeof(MoonTabItem), null, propertyChanged: HeaderChanged);

        /// <summary>
        /// Colour of an unselected header; while the tab is selected the header shows the orange
        /// colour instead.
        /// </summary>
        public static readonly BindableProperty HeaderTextColorProperty =
            BindableProperty.Create(nameof(HeaderTextColor), typeof(Color), typeof(MoonTabItem), AppSettings.MoonLightGreyColor, propertyChanged: HeaderTextColorChanged);

        public Color HeaderTextColor
        {
            get { return (Color)GetValue(HeaderTextColorProperty); }
            set { SetValue(HeaderTextColorProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public MoonTabItemHeader Header
        {
            get { return (MoonTabItemHeader)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static void OnTextChanged(BindableObject bo, object oldValue, object newValue)
        {
            var item = bo as MoonTabItem;

            // A null Text is not passed on, so changing Text from "Home" to null leaves the header
            // still showing "Home".
            if (newValue.IsNotNull() && item.Header.IsNotNull())
            {
                item.Header.Text = (string)newValue;
            }
        }

        public static void IsSelectedChanged(BindableObject bo, object oldValue, object newValue)
        {
            var item = bo as MoonTabItem;

            if (newValue.IsNotNull())
            {
                // Selecting paints the header orange; deselecting applies whatever HeaderTextColor
                // holds at that moment.
                if (newValue.ToBool() && item.Header.IsNotNull())
                {
                    item.Header.TextColor = AppSettings.MoonOrangeColor;
                }
                else
                {
                    item.Header.TextColor = item.HeaderTextColor;
                }
            }
        }

        public static void HeaderTextColorChanged(BindableObject bo, object oldValue, object newValue)
        {
            var item = bo as MoonTabItem;

            // While the tab is selected, a new HeaderTextColor is only stored and the header stays
            // orange; IsSelectedChanged applies the stored value when the tab is deselected.
            if (item.IsSelected == false && newValue.IsNotNull())
            {
                item.Header.TextColor = (Color)newValue;
            }
        }

        /// <summary>
        /// Does nothing, so assigning Content after the tab has been added to a MoonTabView doesn't
        /// put the new view in that view's grid; MoonTabView places Content only when the tab is
        /// added.
        /// </summary>
        public static void ContentChanged(BindableObject bo, object oldValue, object newValue)
        {
        }

        public static void HeaderChanged(BindableObject bo, object oldValue, object newValue)
        {
        }

    }
}
