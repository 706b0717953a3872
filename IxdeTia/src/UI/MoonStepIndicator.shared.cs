/*
 * Holds the settings of a step indicator as bindable properties: the number of steps, the current
 * step, the size of each step, and colors for steps, the current step, completed steps and the
 * finish. The class draws nothing and reacts to no changes itself. Values are only stored through
 * GetValue and SetValue, so they can be bound and read back.
 */
using Xamarin.Forms;

namespace IxdeTia.UI
{
	public class MoonStepIndicator : View
	{
		public Color CompletedStepColor
		{
			get { return (Color) GetValue(CompletedStepColorProperty); }
			set { SetValue(CompletedStepColorProperty, value); }
		}

		public Color FinishColor
		{
			get { return (Color) GetValue(FinishColorProperty); }
			set { SetValue(FinishColorProperty, value); }
		}

		public int StepWidth
		{
			get { return (int) GetValue(StepWidthProperty); }
			set { SetValue(StepWidthProperty, value); }
		}

		public int StepHeight
		{
			get { return (int) GetValue(StepHeightProperty); }
			set { SetValue(StepHeightProperty, value); }
		}

		public Color CurrentStepColor
		{
			get { return (Color) GetValue(CurrentStepColorProperty); }
			set { SetValue(CurrentStepColorProperty, value); }
		}

		public Color StepColor
		{
			get { return (Color) GetValue(StepColorProperty); }
			set { SetValue(StepColorProperty, value); }
		}

		public int CurrentStep
		{
			get { return (int) GetValue(CurrentStepProperty); }
			set { SetValue(CurrentStepProperty, value); }
		}

		/// <summary>
		/// CompletedStepColor, CurrentStepColor and StepColor default to Color.Default, so they
		/// carry no specific color until set. Only FinishColor starts with a concrete color, green.
		/// </summary>
		public static readonly BindableProperty CompletedStepColorProperty =
			BindableProperty.Create(nameof(CompletedStepColor), typeof(Color), typeof(MoonStepIndicator),
				Color.Default);

		public static readonly BindableProperty FinishColorProperty =
			BindableProperty.Create(nameof(FinishColor), typeof(Color), typeof(MoonStepIndicator), Color.Green);

		/// <summary>
		/// Step sizes are whole numbers, 44 wide by 24 high by default.
		/// </summary>
		public static readonly BindableProperty StepWidthProperty = BindableProperty.Create(nameof(StepWidth),
			typeof(int),
			typeof(MoonStepIndicator), 44);

		public static readonly BindableProperty StepHeightProperty = BindableProperty.Create(nameof(StepHeight),
			typeof(int),
			typeof(MoonStepIndicator), 24);

		public static readonly BindableProperty CurrentStepColorProperty =
			BindableProperty.Create(nameof(CurrentStepColor), typeof(Color), typeof(MoonStepIndicator),
				Color.Default);

		public static readonly BindableProperty StepColorProperty =
			BindableProperty.Create(nameof(StepColor), typeof(Color), typeof(MoonStepIndicator), Color.Default);

		/// <summary>
		/// CurrentStep and Steps both start at 0, and nothing checks one against the other. Any
		/// int, including a negative value or one past Steps, is stored as given.
		/// </summary>
		public static readonly BindableProperty CurrentStepProperty = BindableProperty.Create(nameof(CurrentStep),
			typeof(int), typeof(MoonStepIndicator), 0);

		public int Steps
		{
			get { return (int) GetValue(StepsProperty); }
			set { SetValue(StepsProperty, value); }
		}

		public static readonly BindableProperty StepsProperty = BindableProperty.Create(nameof(Steps), typeof(int),
			typeof(MoonStepIndicator), 0);
	}
}
