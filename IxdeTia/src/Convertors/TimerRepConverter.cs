/*
 * Builds a reps label for the active timer set. The parameter must be a Binding whose Source is an
 * AssessmentTimer with a TimerViewModel context. The bound value itself is returned only when that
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
    public class TimerRepConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var source = parameter as Binding;

            if (source.IsNotNull())
            {
                var viewmodel = (source.Source as AssessmentTimer)?.BindingContext as TimerViewModel;

                if (viewmodel.IsNotNull())
                {
                    if (viewmodel.ActiveTimerSets == 0)
                    {
                        return "0/0";
                    }

                    // ActiveTimerSets counts from 1. With set 2 active, ActiveTimerReps 3 and 5
                    // entries in Sets[1], the text is "3/5".
                    return $"{viewmodel.ActiveTimerReps}/{viewmodel.Timer.Sets[viewmodel.ActiveTimerSets - 1].Count}";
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
