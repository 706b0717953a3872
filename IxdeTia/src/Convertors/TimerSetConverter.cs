/*
 * Builds an "active/total" set label from a TimerViewModel, reached through the AssessmentTimer
 * that is the source of the parameter Binding. The bound value is returned unchanged when that
 * chain is missing.
 */
using IxdeTia.Extensions;
using IxdeTia.Pages.ContentViews;
using IxdeTia.ViewModels;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace IxdeTia.Convertors
{
    public class TimerSetConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var source = parameter as Binding;

            if (source.IsNotNull())
            {
                var viewmodel = (source.Source as AssessmentTimer)?.BindingContext as TimerViewModel;


                if (viewmodel.IsNotNull())
                {
                    // With no active set the label is "0/0" even when sets exist; otherwise, set 2
                    // of 4 gives "2/4".
                    if (viewmodel.ActiveTimerSets == 0)
                    {
                        return "0/0";
                    }

                    return $"{viewmodel.ActiveTimerSets}/{viewmodel.Timer.Sets.Count}";
                }
            }


            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
