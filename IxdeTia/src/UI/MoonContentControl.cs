/*
 * Shows one MoonView at a time inside a Grid and swaps it whenever Content changes. The change
 * callback queues the swap on the main thread. A first view is simply added. A later view is
 * inserted behind the current one at opacity 0, cross-faded in (on Android by setting FadeIn and
 * FadeOut flags instead of animating), and the outgoing view is passed to ViewChangedCommand
 * before it is removed.
 */
using System;
using System.Windows.Input;

using Xamarin.Forms;
using IxdeTia.Extensions;

namespace IxdeTia.UI
{
    /// <summary>
    /// Moon content control. Used to navigate to pages
    /// </summary>
    public class MoonContentControl: Grid
    {
        #region Public properties

        /// <summary>
        /// The ViewChangedCommand property.
        /// </summary>
        public static readonly BindableProperty ViewChangedCommandProperty =
            BindableProperty.Create("ViewChangedCommand", typeof(ICommand),
                                    typeof(MoonContentControl), null, BindingMode.TwoWay);

        /// <summary>
        /// The Content property.
        /// </summary>
        public static readonly BindableProperty ContentProperty =
        BindableProperty.Create("Content", typeof(MoonView),
                                typeof(MoonContentControl), null, BindingMode.TwoWay, propertyChanged: OnContentChanged);

        /// <summary>
        /// Gets or sets the ViewChangedCommand.
        /// </summary>
        /// <value>The command.</value>
        public ICommand ViewChangedCommand
        {
            get { return (ICommand)GetValue(ViewChangedCommandProperty); }
            set { SetValue(ViewChangedCommandProperty, value); }
        }

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        /// <value>The content.</value>
        public MoonView Content
        {
            get { return (MoonView)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        #endregion

        /// <summary>
        /// Raises the content changed event.
        /// </summary>
        /// <param name="bo">Bo.</param>
        /// <param name="oldValue">Old value.</param>
        /// <param name="newValue">New value.</param>
        public static void OnContentChanged(BindableObject bo, object oldValue, object newValue)
        {
            var controlcontent = bo as MoonContentControl;

            // A null new value leaves the grid as it is, so the view already shown stays in place.
            if (newValue.IsNotNull())
            {


                // The swap runs later on the main thread using the captured old and new values, so
                // each assignment to Content queues its own swap.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var oldContent = (oldValue == null) ? null : oldValue as MoonView;
                    var newContent = newValue as MoonView;

                    if (oldContent.IsNotNull())
                    {
                        // The new view starts fully transparent so it can fade in, and inserting
                        // it at index 0 keeps it behind the old view while the fade runs.
                        newContent.Opacity = 0;

                        controlcontent.Children.Insert(0, newContent);

                        var oldView = oldValue as MoonView;
                        // On Android only the flags are set and execution carries straight on, so
                        // the command and the removal below do not wait for any fade here.
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            oldView.FadeOut = true;
                            newContent.FadeIn = true;
                        }
                        else
                        {
                            // The two fades are awaited one after the other: the old view fades
                            // out over 200 ms, then the new view fades in over 200 ms.
                            await oldView.FadeTo(0, 200, Easing.SinOut);
                            await newContent.FadeTo(1, 200, Easing.SinIn);
                        }

                        //Send message that the view has changed
                        if (controlcontent.ViewChangedCommand.IsNotNull() && controlcontent.ViewChangedCommand.CanExecute(oldView))
                        {
                            // The command is given the outgoing view, not the incoming one.
                            controlcontent.ViewChangedCommand.Execute(oldView);
                        }

                        controlcontent.Children.Remove(oldView);

                    }
                    else
                    {
                        controlcontent.Children.Add(newContent);
                    }
                });
            }
        }
    }
}
