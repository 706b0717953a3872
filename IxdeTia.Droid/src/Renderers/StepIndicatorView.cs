/*
 * Draws a MoonStepIndicator as numbered circles sized from the view width, joined by short lines
 * and coloured by their position relative to CurrentStep. Every Draw call reads the indicator
 * afresh and creates its own paints and rect, then disposes them before returning. The last circle
 * has its own colour rule and no trailing line. Circles move to a new row when the next one would
 * pass the right edge.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using IxdeTia.Extensions;
using IxdeTia.UI;
using System;
using System.Linq;
using APPEXTENSIONS = IxdeTia.Extensions;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

namespace IxdeTia.Renderers
{
    public class StepIndicatorView : Android.Views.View
    {
        /// <summary>
        /// Shared with the renderer; its Steps, CurrentStep and colours are read on every draw.
        /// </summary>
        private readonly MoonStepIndicator moonStepIndicator;

        public StepIndicatorView(Context context, MoonStepIndicator moonStepIndicator) : base(context)
        {
            this.moonStepIndicator = moonStepIndicator;
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);

            //set vertical and horizontal spacing for the stepsIndicator
            int paddingLeft = 0;
            // Top offset for the first row and the vertical gap between wrapped rows.
            int marginTop = 5;
            int verticalSpacing = marginTop;

            //total number of blocks to be used as StepIndicators
            int steps = moonStepIndicator.Steps;

            // Steps must be at least 1, because the stepSize line divides by steps. Worked
            // numbers: Width 900 and 5 steps give 900 / 9 = 100.
            int stepSizeInclusiveOfSpacing = Width / (steps + (steps - 1));

            // The gap is a third of the slot: 100 / 3 = 33.
            int gapSize = (stepSizeInclusiveOfSpacing / 3);

            // Hands the unused gap space out to the circles: 100 + (67 * 4) / 5 = 153, so five
            // circles and four gaps take 5*153 + 4*33 = 897 of 900.
            int stepSize = stepSizeInclusiveOfSpacing + ((stepSizeInclusiveOfSpacing - gapSize) * (steps - 1)) / steps;
            // Circles are square, so the row height equals the diameter.
            int stepSizeForVertical = stepSize;

            Paint stepTextPaint = new Paint();
            Rect rect = new Rect();
            Paint drawColorPaint = new Paint();

            var gapColorPaint = new Paint();
            drawColorPaint.AntiAlias = true;

            //init tge overall step appearance
            stepTextPaint.Color = Android.Graphics.Color.White;
            stepTextPaint.SetTypeface(Typeface.DefaultBold);
            stepTextPaint.TextAlign = Paint.Align.Center;
            // A text size of 12 is scaled by the density helper in MainActivity.
            stepTextPaint.TextSize = MainActivity.GetAdjustedValueFromDensityDpi(12);
            stepTextPaint.AntiAlias = true;

            gapColorPaint.Color = AppSettings.MoonGreyColor.ToAndroid();
            gapColorPaint.StrokeWidth = 10;
            drawColorPaint.StrokeWidth = 10;

            // Colours are converted once before the loop and reused for every circle.
            var currentStepColor = moonStepIndicator.CurrentStepColor.ToAndroid();
            var stepColor = moonStepIndicator.StepColor.ToAndroid();
            var completedStepColor = moonStepIndicator.CompletedStepColor.ToAndroid();
            var finishColor = moonStepIndicator.FinishColor.ToAndroid();

            //String to be drawn
            string strPrint = string.Empty;

            //String coordinates
            float textYCoord;

            // Each pass draws one circle at paddingLeft and verticalSpacing, then moves those for
            // the next circle.
            for (int i = 0; i < moonStepIndicator.Steps; i++)
            {
               
                rect.Left = paddingLeft.ToInt32();
                rect.Top = verticalSpacing.ToInt32();
                rect.Right = paddingLeft + stepSize;
                rect.Bottom = verticalSpacing + stepSizeForVertical;

                //Calc coordinates to draw the text
                float height = stepTextPaint.MeasureText(i.ToString());
                // The text offset adds rect.Top and a quarter of the measured width of the index
                // string, so it grows with the row's vertical position.
                textYCoord = rect.Top + (height / 4f);

                //Next string needs to be set to display the steps from 1-5 instead of from 0-4,
                //because users do not intuitively understand a step can be 0
                //So correct label for step 0 is 1st, 1 - 2nd.
                strPrint = (i + 1).ToString();

                // Every circle except the last is followed by a connecting line.
                if (i < moonStepIndicator.Steps - 1)
                {
                    // CurrentStep counts from 1 like the labels. With CurrentStep 2 of 5, circle 0
                    // is completed, circle 1 is current with a step-coloured line, and circles 2
                    // and 3 use the step colour.
                    if (moonStepIndicator.CurrentStep == (i + 1))
                    {
                        drawColorPaint.Color = currentStepColor;
                        gapColorPaint.Color = stepColor;
                    }
                    else if (i < moonStepIndicator.CurrentStep)
                    {
                        drawColorPaint.Color = completedStepColor;
                        gapColorPaint.Color = drawColorPaint.Color;
                    }
                    else
                    {
                        drawColorPaint.Color = stepColor;
                        gapColorPaint.Color = drawColorPaint.Color;
                    }
                    // The radius is half the diameter in integer division: 153 / 2 = 76.
                    canvas.DrawCircle(rect.CenterX(), rect.CenterY(), stepSize / 2, drawColorPaint);
                    // The line spans exactly the gap, from this circle's right edge to the next
                    // circle's left edge, at the row centre.
                    canvas.DrawLine(rect.Right, rect.CenterY(), rect.Right + gapSize, rect.CenterY(), gapColorPaint);
                    canvas.DrawText(strPrint, rect.CenterX(), rect.CenterY() + textYCoord, stepTextPaint);
                }
                else
                {
                    // The last circle gets the finish colour unless CurrentStep is Steps - 1; in
                    // that case it uses the plain step colour.
                    if (moonStepIndicator.CurrentStep != (moonStepIndicator.Steps - 1))
                    {
                        drawColorPaint.Color = finishColor;
                    }
                    else
                    {
                        drawColorPaint.Color = stepColor;
                    }
                    canvas.DrawCircle(rect.CenterX(), rect.CenterY(), stepSize / 2, drawColorPaint);
                    canvas.DrawText(strPrint, rect.CenterX(), rect.CenterY() + textYCoord, stepTextPaint);
                }
                // The next circle starts one gap after this one: 153 + 33 = 186.
                paddingLeft = rect.Right + gapSize;

                // With the numbers above, the right edges are 153, 339, 525, 711 and 897, so only
                // the last circle meets this test, after nothing is left to draw.
                if (rect.Right + stepSize > Width)
                {
                    //If next circle right padding > width of canvas
                    //so have to change vertical position of circles.
                    verticalSpacing = rect.Bottom + marginTop;
                    // A wrapped row starts at one gap from the left rather than at 0.
                    paddingLeft = gapSize;
                }
            }
            // New paints and a new rect are created on every Draw, so they are released here each
            // time.
            stepTextPaint.Dispose();
            drawColorPaint.Dispose();
            rect.Dispose();
            gapColorPaint.Dispose();
        }
    }
}
