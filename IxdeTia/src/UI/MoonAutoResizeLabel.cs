using Xamarin.Forms;

namespace IxdeTia.UI
{
    /// <summary>
    /// Moon auto resize label control.
    /// </summary>
    public class MoonAutoResizeLabel : Label
    {
        #region Public properties

        /// <summary>
        /// The text to be fit and resized.
        /// </summary>
        public static readonly BindableProperty FitToTextProperty =
            BindableProperty.Create("FitToText", typeof(string), typeof(MoonAutoResizeLabel),
                                    null,BindingMode.TwoWay);


        /// <summary>
        /// The fit to text.
        /// </summary>
        public string FitToText
        {
            get
            {
                // Holds the text only; nothing in this class measures or resizes it. Any fitting
                // must happen in a renderer or other code that reads this property.
                return (string)GetValue(FitToTextProperty);
            }
            set
            {
                SetValue(FitToTextProperty, value);
            }
        }
        #endregion
    }
}
