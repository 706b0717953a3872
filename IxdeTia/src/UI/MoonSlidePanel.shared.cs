/*
 * Builds a Grid that slides in and out of view and switches which of its child views is visible.
 * Items added to the Views collection are pushed into the Grid's Children on the main thread.
 * ForViewId, set directly or through SlideCommand, shows the MoonView with that ViewId and hides
 * the others. While ShouldShowPanel is false, OnSizeAllocated parks the panel offscreen or with a
 * Reveal strip showing. Changing ShouldShowPanel animates the panel with TranslateTo on iOS.
 * isRevealed carries the vertical state between toggles, because vertical moves are relative to
 * the current TranslationY.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using IxdeTia.Extensions;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Specialized;

namespace IxdeTia.UI
{
	public class MoonSlidePanel : Grid
	{
		private ICommand slideCommand;
		/// <summary>
		/// Holds the last toggle state. The vertical branch of TogglePanelAsync reads it to choose
		/// the direction, and the horizontal branch overwrites it with ShouldShowPanel.
		/// </summary>
		private bool isRevealed;

		public double PanelWidth { get; set; }

		public static readonly BindableProperty ContentProperty =
			BindableProperty.Create(nameof(Content), typeof(View), typeof(MoonSlidePanel), null,
				propertyChanged: OnContentChanged);

		public static readonly BindableProperty ViewsProperty = BindableProperty.Create(nameof(Views),
			typeof(ObservableCollection<MoonView>), typeof(MoonSlidePanel), null);

		public static readonly BindableProperty ShouldShowPanelProperty = BindableProperty.Create(
			nameof(ShouldShowPanel), typeof(bool), typeof(MoonSlidePanel), false,
			propertyChanged: OnShouldShowPanelChanged);

		public static readonly BindableProperty ForViewIdProperty =
			BindableProperty.Create(nameof(ForViewId), typeof(string), typeof(MoonSlidePanel), null,
				propertyChanged: (bo, oldValue, newValue) => OnForViewIdChanged(bo, (string) oldValue, (string) newValue));


		public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation),
			typeof(SlidePanelOrientation), typeof(MoonSlidePanel), SlidePanelOrientation.Horizontal);

		public static readonly BindableProperty PositionProperty =
			BindableProperty.Create(nameof(Position), typeof(SlidePanelPosition), typeof(MoonSlidePanel),
				SlidePanelPosition.Bottom);

		public static readonly BindableProperty RevealProperty = BindableProperty.Create(nameof(Reveal),
			typeof(double), typeof(MoonSlidePanel), 0.0);

		/// <summary>
		/// Duration in milliseconds passed to TranslateTo; defaults to 250.
		/// </summary>
		public static readonly BindableProperty AnimationSpeedProperty = BindableProperty.Create(nameof(AnimationSpeed),
			typeof(uint), typeof(MoonSlidePanel), (uint) 250);

		public uint AnimationSpeed
		{
			get { return (uint) GetValue(AnimationSpeedProperty); }
			set { SetValue(AnimationSpeedProperty, value); }
		}

		public double Reveal
		{
			get { return (double) GetValue(RevealProperty); }
			set { SetValue(RevealProperty, value); }
		}


		public SlidePanelOrientation Orientation
		{
			get { return (SlidePanelOrientation) GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}

		public enum SlidePanelOrientation
		{
			Vertical,
			Horizontal
		}


		public enum SlidePanelPosition
		{
			Top,
			Bottom
		}

		public SlidePanelPosition Position
		{
			get { return (SlidePanelPosition) GetValue(PositionProperty); }
			set { SetValue(PositionProperty, value); }
		}

		public string ForViewId
		{
			get { return (string) GetValue(ForViewIdProperty); }
			set { SetValue(ForViewIdProperty, value); }
		}

		public bool ShouldShowPanel
		{
			get { return (bool) GetValue(ShouldShowPanelProperty); }
			set { SetValue(ShouldShowPanelProperty, value); }
		}

		public ObservableCollection<MoonView> Views
		{
			get { return (ObservableCollection<MoonView>) GetValue(ViewsProperty); }
			set { SetValue(ViewsProperty, value); }
		}

		public View Content
		{
			get { return (View) GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); }
		}

		/// <summary>
		/// The new content is added before the old content is removed, and each step skips null.
		/// Setting Content to null therefore only removes, and the first assignment only adds.
		/// </summary>
		private static void OnContentChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var panel = bindable as MoonSlidePanel;
			if (newValue.IsNotNull())
			{
				panel.Children.Add((View) newValue);
			}

			if (oldValue.IsNotNull())
			{
				panel.Children.Remove((View) oldValue);
			}
		}

		private static void OnShouldShowPanelChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var panel = bindable as MoonSlidePanel;

			// Queues the toggle on the main thread, where view animations run. On platforms other
			// than iOS, nothing happens here.
			Device.BeginInvokeOnMainThread(async () =>
			{
				if (Device.RuntimePlatform == Device.iOS)
				{
					await panel.TogglePanelAsync();
				}
			});
		}

		public static void OnForViewIdChanged(BindableObject bo, string oldValue, string newValue)
		{
			var panel = bo as MoonSlidePanel;
			// Example: with views A and B both visible, setting ForViewId to B hides A and leaves
			// B shown. An empty id finds no view, so visible views with a different ViewId are
			// hidden and none is shown.
			var foundView = newValue.IsEmpty() ? null : panel.Views.FirstOrDefault(mv => mv.ViewId == newValue);
			panel.Views.Where(mv => mv.ViewId != newValue && mv.IsVisible).ForEach(v => v.IsVisible = false);

			if (foundView.IsNotNull())
			{
				foundView.IsVisible = true;
			}
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);

			if (ShouldShowPanel == false)
			{
				// Only the hidden state is positioned here; while ShouldShowPanel is true,
				// placement is left to TogglePanelAsync.
				if (Parent.IsNotNull() && Orientation == SlidePanelOrientation.Vertical)
				{
					if (Position == SlidePanelPosition.Bottom)
					{
						if (!ShouldShowPanel)
						{
							// For a top-aligned panel, a parent height of 800 and a Reveal of 60
							// give TranslationY 740, which leaves a 60-unit strip visible at the
							// bottom.
							TranslationY = ((VisualElement) Parent).Height - Reveal;
						}
					}
					else
					{
						// Top panels move up by their own height, so no part of them shows.
						TranslationY = -height;
					}
				}
				else if (Parent.IsNotNull())
				{
					// Initialize the TranslationX to offscreen(i.e. in DP, not in pixels)
					TranslationX = width;
				}
			}
		}

		/// <summary>
		/// Created once, on first access. A binding whose CommandParameter is a view id switches
		/// the visible view by setting ForViewId.
		/// </summary>
		public ICommand SlideCommand =>
			slideCommand ?? (slideCommand = new RelayCommand<string>(it => ForViewId = it));
		
		public MoonSlidePanel()
		{
			// Views is created here because its property default is null and OnForViewIdChanged
			// reads it without a null check.
			Views = new ObservableCollection<MoonView>();
			
			// Keeps the panel at the start of its layout slot, so its hidden and shown positions
			// come from TranslationX and TranslationY alone.
			VerticalOptions = LayoutOptions.Start;

			Views.CollectionChanged += Views_CollectionChanged;
		}

		private void Views_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				// Only Add actions are handled, and only the first entry of e.NewItems is taken.
				// Removals, replacements and resets leave Children unchanged.
				if (e.Action == NotifyCollectionChangedAction.Add)
				{
					var newItem = e.NewItems[0] as View;
					// Added views start visible; a later ForViewId change decides which of them
					// stays shown.
					newItem.IsVisible = true;
					Children.Add(newItem);
				}
			});
		}

		private async Task TogglePanelAsync()
		{
			if (Orientation == SlidePanelOrientation.Horizontal)
			{
#pragma warning disable CS0618 // Type or member is obsolete
				// Horizontal end X: when shown with Reveal above 0, Reveal units stay on screen
				// (Width 300 and Reveal 100 give 200). When shown with no Reveal, the end X is 0.
				// When hidden, it is Width, fully off to the right.
				var endPoint = ShouldShowPanel
					? Reveal > 0 ? Width - Reveal : 0
					: Width; // this is from the left, i.e. the X value
#pragma warning restore CS0618 // Type or member is obsolete

				// Set the isRevealed flag to the current state of ShouldShowPanel
				// So the panel will animate property when the button is tapped
				isRevealed = ShouldShowPanel;

				if (Device.RuntimePlatform == Device.iOS)
				{
					// Y is passed as the target TranslationY, so the vertical translation is set
					// to the panel's layout Y.
					await this.TranslateTo(endPoint, Y, AnimationSpeed, Easing.SinIn);
				}
			}
			else //vertical
			{
				var endPoint = 0.0;
				// Example: hidden at TranslationY 740 with HeightRequest 400 and Reveal 60, the
				// panel moves up by 340 to 400. The next toggle moves it back down by 340 to 740.
				if (!isRevealed)
				{
					// With Reveal at 0 or less, the subtraction lands exactly on Margin.Top,
					// whatever TranslationY was.
					endPoint = TranslationY -
					           (Reveal <= 0 ? TranslationY - Margin.Top : HeightRequest - Reveal);
					isRevealed = true;
				}
				else
				{
					endPoint = TranslationY +
					           (Reveal <= 0 ? HeightRequest - Margin.Top : HeightRequest - Reveal);
					isRevealed = false;
				}

				if (Device.RuntimePlatform == Device.iOS)
				{
					// Only iOS animates. Elsewhere isRevealed still flips, but the panel is not
					// moved here.
					await this.TranslateTo(X, endPoint, AnimationSpeed, Easing.SinIn);
				}
			}
		}
	}
}
