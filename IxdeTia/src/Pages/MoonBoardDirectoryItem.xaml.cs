/*
 * Lays out a page whose title sits below a thumbnail and slides up as the page scrolls. The first
 * image size change pushes the title down by the image height, and the first title size change
 * stores its top in _titleTextTop. Scroll changes then shift the title up, capped at that stored
 * top.
 */
using IxdeTia.UI;
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoonBoardDirectoryItem : MoonContentPage
    {
        public MoonBoardDirectoryItem()
        {

        }

        /// <summary>
        /// Title's Y from its first size change; it caps how far the title is translated.
        /// </summary>
        double _titleTextTop;

        protected override void Initialize()
        {
            BindingContext = App.Locator.MoonBoardDirectory;
            InitializeComponent();

            TheScroll.PropertyChanged += OnScrollViewPropertyChanged;
            ImgThumbnail.SizeChanged += OnImageSizeChanged;            
            loTitle.SizeChanged += OnTitleTextSizeChanged;
        }

        void OnTitleTextSizeChanged(object sender, EventArgs e)
        {
            // Unsubscribing first keeps only the first measured position.
            loTitle.SizeChanged -= OnTitleTextSizeChanged;
            _titleTextTop = loTitle.Y;
        }

        void OnImageSizeChanged(object sender, EventArgs e)
        {
			// Only the first image height sets the margin.
			ImgThumbnail.SizeChanged -= OnImageSizeChanged;
            loTitle.Margin = new Thickness(0, ImgThumbnail.Height,0,0);            
        }

        void OnScrollViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals(ScrollView.ScrollYProperty.PropertyName))
            {
                var scrollY = ((ScrollView)sender).ScrollY;
                // With _titleTextTop 200, scrollY 50 gives TranslationY -50, while scrollY 300
                // gives -200, pinning the title.
                if (scrollY < _titleTextTop)
                {
                    loTitle.TranslationY = -scrollY;
                }
                else
                {
                    loTitle.TranslationY = -_titleTextTop;
				}
            }
        }

        /// <summary>
        /// Sums the view's X and Y with each ancestor's until the next parent is the App.
        /// </summary>
        public (double X, double Y) GetScreenCoordinates(VisualElement view)
        {
            var posScreen = new Point(view.X, view.Y);

            // A view directly under App returns its own X and Y.
            if(view.Parent.GetType() != typeof(App))
            {
                VisualElement parent = (VisualElement)view.Parent;
                while(parent != null)
                {
                    posScreen.X += parent.X;
                    posScreen.Y += parent.Y;

                    if (parent.Parent.GetType() == typeof(App))
                    {
                        parent = null;
                    }
                    else
                    {
                        parent = (VisualElement)parent.Parent;
                    }

                }
            }
            return (posScreen.X, posScreen.Y);
        }        
    }
}
