using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using IxdeTia.Extensions;
using Java.Lang;
using Android.Support.V4.Content;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System.Collections.Generic;
using Android.Graphics;
using System;
using View = Android.Views.View;
using ImageButton = Android.Widget.ImageButton;

namespace IxdeTia.Widgets
{
    /// <summary>
    /// One draggable knob of the range slider. Move positions are reported as X in the slider, and
    /// the knob size is shared by every instance.
    /// </summary>
    public class RangeSliderButton : ImageButton
    {
        static int buttonSize;
        static Size knobSize = new Size(18, 18);
        public double LastXPosition { get; set; }
        public double Value { get; set; }
        public double PreviousValue { get; set; }

        Android.Graphics.Color backgroundColor;

        public event EventHandler<double> SliderButtonMoved;
        public event EventHandler SliderButtonMoveEnded;

        public static int ButtonSize
        {
            get
            {
                // Computed once on first use and cached for the process, so a later density change
                // is not picked up.
                if (buttonSize == 0)
                    buttonSize = MainActivity.GetAdjustedValueFromDensityDpi(28f).ToInt32();

                return buttonSize;
            }
        }

        public static Size KnobSize
        {
            get { return knobSize; }
            set { knobSize = value; }
        }

        public Android.Graphics.Color BackgroundColor
        {
            get { return backgroundColor; }
            set
            {
                backgroundColor = value;
                // The fetched drawable is mutated, so two buttons never share and recolour the
                // same background.
                var drawable = ContextCompat.GetDrawable(Context, Resource.Drawable.RangeSliderButton).Mutate() as GradientDrawable;
                drawable.SetColor(value);
                Background = drawable;
            }
        }

        public RangeSliderButton(Context context) : base(context)
        {

        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // If a touch down event has been received, the button will be brought to the front
            if (e.Action == MotionEventActions.Down)
            {
                BringToFront();
            }
            // If the user is sliding the button, for each touch event it will send the location of the slider to where it is
            else if (e.Action == MotionEventActions.Move)
            {
                // The touch's X in this knob plus the knob's X gives the X in the slider, which the
                // handler maps onto the bar.
                if (SliderButtonMoved.IsNotNull())
                    SliderButtonMoved(this, GetX() + e.GetX());
            }
            else if (e.Action == MotionEventActions.Up)
            {
                if(SliderButtonMoveEnded.IsNotNull())
                    SliderButtonMoveEnded(this, System.EventArgs.Empty);
            }

            return base.OnTouchEvent(e);
        }
    }

    /// <summary>
    /// Two-handle slider over a list of labelled steps. Step i sits at i * segmentWidth from the
    /// left of the back bar, and LeftValue and RightValue report step indexes.
    /// </summary>
    public class RangeSlider : ViewGroup
    {

        #region Events

        public event System.EventHandler ValueChanged;

        public event System.EventHandler ValueChanging;

        #endregion

        #region Internal Classes

        internal class ActiveSliderView : View
        {
            double rightLimitPoint;
            double leftLimitPoint;

            public ActiveSliderView(Context context) : base(context)
            {
                

            }

            public void LimitLeft(double leftLimitPoint)
            {
                
                this.leftLimitPoint = leftLimitPoint;
                Invalidate();

            }

            public void LimitRight(double rightLimitPoint)
            {
                
                this.rightLimitPoint = rightLimitPoint;
                Invalidate();

            }
        }

        public enum RangeSliderButtonType
        {
            Left = 0,
            Right = 1
        }

        #endregion

        // Used to detect if the value has changed
        bool valueDidChange;
        double normalizedX;

        public bool HasBeenDragged { get; set; }
        public bool IsBeingDragged { get; set; }

        private static readonly Size DefaultSize = new Size(200, 60);
        private static int BackBarPadding = 5;
        static int BackBarHeight = 10;
        static int BackBarTopPadding { get; set; } = 10;

        public int NotchHeight { get; set; }

        View backBarView;
        ActiveSliderView activeBarView;
        RangeSliderButton leftButton;
        RangeSliderButton rightButton;
        double stepPositionValue;
        double segmentWidth;
        List<string> values;
        bool layoutHasChanged = false;
        public RangeSlider(Context context) : base(context)
        {
            InitializeSubviews();

            NotchHeight = 5;
            MinValue = 0;
        }

        #region Bindables

        double maxValue, minValue;
        public double MaxValue
        {
            get { return maxValue; }
            set
            {
                maxValue = value;
                if (maxValue < minValue)
                    minValue = maxValue;
            }
        }

        public List<string> Values
        {
            get { return values; }
            set
            {
                values = value;

                // Setting Values moves the upper bound to the last index. For 10 labels MaxValue
                // becomes 9, and an empty list gives -1.
                MaxValue = value.Count - 1;
            }
        }

        public double MinValue
        {
            get { return minValue; }
            set
            {
                minValue = value;
                if (minValue > maxValue)
                    maxValue = minValue;
            }
        }

        /// <summary>
        /// Starts at -1, before any position is known. It holds a step index, also after a drag,
        /// which the public getter clamps to MinValue..MaxValue.
        /// </summary>
        double leftValue = -1;
        public double LeftValue
        {
            get { return GetRealValue(leftValue, leftValue: true); }
            set
            {
                leftValue = value;
                AdjustLeftButton();
            }
        }

        double rightValue = -1;
        public double RightValue
        {
            get { return GetRealValue(rightValue); }
            set
            {
                rightValue = value;
                AdjustRightButton();
            }
        }

        #endregion

        #region Private Members

        private double GetRealValue(double value, bool leftValue = false)
        {

            // Values equal to a bound are returned unchanged.
            if(value == MaxValue  || value == MinValue)
            {
                return value;
            }

            // Rounds the step index, which is then clamped to [MinValue, MaxValue].
            var tempValue = System.Math.Round(value);

            if (tempValue <= MinValue)
                return MinValue;
            else if (tempValue >= MaxValue)
                return MaxValue;
            else
                return tempValue;

        }

        private double GetNormalizedValue(double realValue, double defaultValue)
        {
            // Returning the default avoids dividing by zero when the range has a single value.
            if (MaxValue == MinValue)
                return defaultValue;
            else
                return (realValue - MinValue) / (MaxValue - MinValue);
        }

        private double DefaultLeftPosition
        {
            get
            {
                return backBarView.Left;
            }
        }

        private double DefaultRightPosition
        {
            get
            {
                // The right button's X is its left edge, so the button width is subtracted to keep
                // it inside the bar.
                return backBarView.Right - RangeSliderButton.ButtonSize;
            }
        }

        #endregion

        #region Views Initialization

        private void InitializeSubviews()
        {
            // Create the left and right slider button instances
            leftButton = new RangeSliderButton(Context) { BackgroundColor = AppSettings.MoonOrangeColor.ToAndroid() };
            leftButton.SliderButtonMoved += LeftButton_SliderButtonMoved;
            leftButton.SliderButtonMoveEnded += SliderButtonMoveEnded;

            rightButton = new RangeSliderButton(Context);
            rightButton.SliderButtonMoved += RightButton_SliderButtonMoved;
            rightButton.SliderButtonMoveEnded += SliderButtonMoveEnded;

            rightButton.BackgroundColor = AppSettings.MoonGreyColor.ToAndroid();

            // The active bar is the middle portion, the colored one. The important thing to remember here is that
            // the insert graphic defines the length of this bar.
            activeBarView = new ActiveSliderView(Context);
            activeBarView.SetBackgroundColor(AppSettings.MoonOrangeColor.ToAndroid());

            // The background bar is the lower left and right portions. It varies in length based on the slider button positions
            backBarView = new View(Context);
            backBarView.SetBackgroundColor(AppSettings.MoonLightOrangeColor.ToAndroid());


            // Here we add the slider buttons and bars in the appropriate order
            // to ensure that they are "stacked on top" of each other in the correct way.
            AddView(backBarView);
            AddView(activeBarView);
            AddView(leftButton);
            AddView(rightButton);
        }

        void SliderButtonMoveEnded(object sender, System.EventArgs e)
        {
            HasBeenDragged = true;

            // Fire value changed event after the slider has finished being moved
            if (valueDidChange)
            {
                valueDidChange = false;
                ValueChanged?.Invoke(this, System.EventArgs.Empty);
            }
            IsBeingDragged = false;
        }

        #endregion

        #region Touch

        void LeftButton_SliderButtonMoved(object sender, double e)
        {
            RepostionButton(leftButton, e, RangeSliderButtonType.Left);
            IsBeingDragged = true;
            ValueChanging?.Invoke(this, System.EventArgs.Empty);
        }

        void RightButton_SliderButtonMoved(object sender, double e)
        {
            RepostionButton(rightButton, e, RangeSliderButtonType.Right);
            IsBeingDragged = true;
            ValueChanging?.Invoke(this, System.EventArgs.Empty);
        }

        // This is the heart of this slider. It moves the slider button when being touched. It is called
        // for each move event that Android fires. This causes it have extremely smooth movement and provides
        // a robust experience for the user.
        void RepostionButton(RangeSliderButton button, double e, RangeSliderButtonType buttonType, bool calculatePosition = true)
        {
            if (calculatePosition)
            {
                // We also need to ensure positioning adheres to the bounds of the slider so the user cannot slide past
                // the ends or overlap the other button.
                normalizedX = System.Math.Round(LimitXPosition(System.Math.Round(e / (segmentWidth)) * (segmentWidth)));

                // In some scenarios like where a user clicks to the left of the minimum value, we need to figure out how 
                // to adjust the position
                IsRepositionValid(normalizedX, buttonType);
                    
                
            }
            else
            {
                normalizedX = e;
            }
                

            // The position and state are updated only on a real change, so repeated move events at
            // the same snapped X do not mark the value as changed.
            if (normalizedX != button.PreviousValue)
            {
                valueDidChange = true;

                button.SetX(normalizedX.Tofloat());

                UpdateActiveSliderBounds();

                // The X is stored as its step, counted from the bar's left end: X 155 with the bar
                // at 5 and width 30 gives step 5.
                var step = System.Math.Round((normalizedX - DefaultLeftPosition) / segmentWidth);
                if (buttonType == RangeSliderButtonType.Left)
                    leftValue = step;
                else
                    rightValue = step;

            }

            button.PreviousValue = normalizedX;
        }

        private bool IsRepositionValid(double x, RangeSliderButtonType buttonType)
        {

            if(buttonType == RangeSliderButtonType.Left)
            {
                if (x >= rightButton.GetX())
                {
                    normalizedX = rightButton.GetX();
                    return true;
                }
            }
            else
            {
                if (x <= leftButton.GetX())
                {
                    normalizedX = leftButton.GetX();
                    return true;
                }
            }

            if(x < DefaultLeftPosition)
            {
                normalizedX = DefaultLeftPosition;
            }
            else if (x >= DefaultRightPosition)
            {
                normalizedX = DefaultRightPosition;
            }
            
            return true;

        }

        private void UpdateActiveSliderBounds()
        {
            var left = leftButton.GetX();
            activeBarView.SetX(left < BackBarPadding ? BackBarPadding : left);
            // Width covers the span from the left button to the right edge of the right button.
            activeBarView.Right = (rightButton.GetX() - leftButton.GetX() + RangeSliderButton.ButtonSize).ToInt32();
        }

        double LimitXPosition(double x)
        {

            // Everything below the right limit is shifted by the bar's left offset, because touch
            // X is counted from zero.
            if (x >= DefaultRightPosition)
            {
                x = DefaultRightPosition;
            }
            else
            {
                x = AdjustXForPadding(x);
            }

            if (x < DefaultLeftPosition)
            {
                x = DefaultLeftPosition;
            }
            else if (x > DefaultRightPosition)
            {
                x = DefaultRightPosition;
            }
            return x;
        }

        double AdjustXForPadding(double x)
        {
            return System.Math.Round(x) + DefaultLeftPosition;
        }

        #endregion

        #region Drawing

        protected override void DispatchDraw(Android.Graphics.Canvas canvas)
        {
            // With no labels nothing is drawn, not even the child views, because base.DispatchDraw
            // sits inside this check.
            if (Values.IsNotNull() && Values.Count > 0)
            {
                double currentXPosition = BackBarPadding;
                for (int i = 0; i < Values.Count; i++)
                {
                    var value = Values[i];

                    var rect = new Rectangle(currentXPosition, Height, segmentWidth, 20);

                    float textXPosition = (rect.X + rect.Width / 2).Tofloat();
                    int notchTopPosition = (activeBarView.GetY() + activeBarView.Height).ToInt32();

                    // Only every other label is drawn so neighbouring text does not overlap; every
                    // step still gets a notch.
                    if (i % 2 == 0)
                    {
                        using (Paint paint = new Paint())
                        {
                            paint.Color = Android.Graphics.Color.Black;
                            paint.SetTypeface(Typeface.Default);
                            paint.TextAlign = Paint.Align.Center;
                            paint.TextSize = MainActivity.GetAdjustedValueFromDensityDpi(12f);
                            paint.AntiAlias = true;
                            canvas.DrawText(value, textXPosition, Height - (paint.TextSize - 5), paint);
                        }
                    }
                    Paint p = new Paint();

                    p.Color = AppSettings.MoonLightOrangeColor.ToAndroid();
                    using (Paint linePaint = p)
                    {
                        canvas.DrawLine(textXPosition, notchTopPosition, textXPosition, notchTopPosition + NotchHeight, linePaint);
                    }
                    currentXPosition += segmentWidth.ToInt32();
                }
                base.DispatchDraw(canvas);
            }
            
        }

        public bool RequiresRelayout { get; set; }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            if(changed || RequiresRelayout)
            {
                // Button adjustments are skipped until a first layout has set the segment width.
                // Without this, positions set early would be computed from zero width.
                layoutHasChanged = changed || RequiresRelayout;

                RequiresRelayout = false;
                // Caclulate how much 1 value will be
                var buttonSize = RangeSliderButton.ButtonSize / 2;
                // The segment size sets the shared knob size, so every slider in the process
                // shares the last computed width.
                int segmentSize = GetSegmentSize();

                RangeSliderButton.KnobSize = new Size(segmentSize, segmentSize);

                segmentWidth = RangeSliderButton.KnobSize.Width;
                stepPositionValue = RangeSliderButton.KnobSize.Width / 2;

                var top = (buttonSize) - (BackBarHeight / 2);
                var padding = BackBarPadding;

                var backBarPosition = (int)top;

                backBarView.Layout(padding, backBarPosition, r - (padding * 2), backBarPosition + BackBarHeight);

                // The active bar is the middle portion, the colored one. The important thing to remember here is that
                // the insert graphic defines the length of this bar.
                activeBarView.Layout(backBarView.Left, backBarPosition, backBarView.Right, backBarPosition + BackBarHeight);


                // We set the default position of the right button and adjust only if needed later.
                rightButton.Layout((int)DefaultRightPosition, rightButton.Top, (int)DefaultRightPosition + RangeSliderButton.ButtonSize, rightButton.Top + RangeSliderButton.ButtonSize);

                if (RightValue != MaxValue)
                {
                    AdjustRightButton();
                }


                leftButton.Layout((int)DefaultLeftPosition, leftButton.Top, (int)DefaultLeftPosition + RangeSliderButton.ButtonSize, leftButton.Top + RangeSliderButton.ButtonSize);

                if (LeftValue != MinValue)
                {
                    AdjustLeftButton();
                }

                AdjustZIndex();

            }
            
        }
        
        private void AdjustRightButton()
        {
            if (layoutHasChanged)
            {
                // Turns the stored value into a pixel X as step * segment size + left offset,
                // which is then snapped again by RepostionButton.
                RepostionButton(rightButton, (System.Math.Round(rightValue * GetSegmentSize())) + DefaultLeftPosition, RangeSliderButtonType.Right);
                AdjustZIndex();
            }
        }

        private void AdjustLeftButton()
        {
            if (layoutHasChanged)
            {
                RepostionButton(leftButton, System.Math.Round(leftValue * GetSegmentSize()) + DefaultLeftPosition, RangeSliderButtonType.Left);
                AdjustZIndex();
            }
        }

        private void AdjustZIndex()
        {
            // We make sure the left button is "on top" of the right button 
            // when the user is slider the left up past where the right button is. (and visa versa)
            // It is important that we use the values and not their x positions
            // in case this occurs at the default positions
            if (LeftValue == MaxValue || LeftValue == Values.Count - 2)
                leftButton.BringToFront();

            if (RightValue == minValue || RightValue == 1)
                rightButton.BringToFront();

        }

        private int GetSegmentSize()
        {
            // Integer division. For example, a width of 310 with padding 5 and 10 labels gives 30
            // px per step, and the remainder is left unused at the right.
            return (Width - (BackBarPadding * 2)) / Values.Count;
        }
        #endregion
    }
}
