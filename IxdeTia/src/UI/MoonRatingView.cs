/*
 * Exposes a star rating as bindable properties (star size, maximum and current rating) and lets
 * callers report the current rating to a bound command through RaiseSelected.
 */
using System.Windows.Input;
using IxdeTia.Extensions;
using Xamarin.Forms;

namespace IxdeTia.UI
{
    public class MoonRatingView : View
    {
        public static readonly BindableProperty SelectedCommandProperty =
            BindableProperty.Create(nameof(SelectedCommand), typeof(ICommand), typeof(MoonRatingView));

        public ICommand SelectedCommand
        {
            get => (ICommand)GetValue(SelectedCommandProperty);
            set => SetValue(SelectedCommandProperty, value);
        }

        public static readonly BindableProperty StarSizeProperty =
            BindableProperty.Create(nameof(StarSize), typeof(int), typeof(MoonRatingView), 30);

        public int StarSize
        {
            get => (int)GetValue(StarSizeProperty);
            set => SetValue(StarSizeProperty, value);
        }

        public static readonly BindableProperty MaxRatingProperty =
            BindableProperty.Create(nameof(MaxRating), typeof(int), typeof(MoonRatingView), 3);

        public int MaxRating
        {
            get => (int)GetValue(MaxRatingProperty);
            set => SetValue(MaxRatingProperty, value);
        }

        /// <summary>
        /// Defaults to -1, so RaiseSelected passes -1 until something sets a rating.
        /// </summary>
        public static readonly BindableProperty RatingProperty =
            BindableProperty.Create(nameof(Rating), typeof(int), typeof(MoonRatingView), -1);

        public int Rating
        {
            get => (int)GetValue(RatingProperty);
            set => SetValue(RatingProperty, value);
        }

        public void RaiseSelected()
        {
            // The null check keeps an unbound command from throwing. CanExecute is given the same
            // Rating that Execute receives, and a false result means nothing happens.
            if (SelectedCommand.IsNotNull() && SelectedCommand.CanExecute(Rating)) 
                SelectedCommand.Execute(Rating);
        }
    }
}
