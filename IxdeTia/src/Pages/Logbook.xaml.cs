using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using IxdeTia.UI;
using IxdeTia.ViewModels;
using System;
using Syncfusion.SfChart.XForms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Newtonsoft.Json;

namespace IxdeTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Logbook : MoonContentPage
    {
        public Logbook ()
		{
            BindingContext = App.Locator.Logbook;
		}

        protected override void Initialize()
        {
            InitializeComponent();

            // The day rows and the entry rows are built in code (Logbook.2, Logbook.4).
            InitalizeTemplate(LstVwLogbook);
            LstVwLogbookEntries.ItemTemplate = LoadLogbookEntryDataTemplate();

            // Sharing saves the summary chart as an image, so the share item carries that chart.
            MnuShare.CommandParameter = VwSummary.FindByName<MoonChart>("chtSummary");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.Locator.Home.ShowProgress = false;
            // Clears the Moonboard progress flag only when that view model is not loaded.
            if (!App.IsLoaded<MoonboardViewModel>())
            {
                App.Locator.Moonboard.ShowProgress = false;
            }
        }
        
        protected override void OnUnLoading()
        {
            // Removes the registered LogbookViewModel instance so the next Logbook page gets a
            // fresh one from the locator instead of reusing this page's state.
            SimpleIoc.Default.Unregister<LogbookViewModel>(App.Locator.Logbook);
            base.OnUnLoading();
        }

        /// <summary>
        /// Closes only one panel per press, in the order summary, option panel, calendar panel;
        /// returning true consumes the press so the page stays open.
        /// </summary>
        protected override Boolean OnBackButtonPressed()
        {
            // If screen is indeed on Logbook mode
            // And each pop-up panel is opened; 
            // Back button should close each panel firstly.
            if (Device.RuntimePlatform == "Android")
            {
                if (App.Locator.Logbook.ShowSummary)
                {
                    App.Locator.Logbook.ShowSummary = false;
                    return true;
                }
                else
                {
                    if (App.Locator.Logbook.ShowOptionPanel)
                    {
                        App.Locator.Logbook.ShowOptionPanel = false;
                        return true;
                    }
                    else
                    {
                        if (App.Locator.Logbook.ShowCalendarPanel)
                        {
                            App.Locator.Logbook.ShowCalendarPanel = false;
                            return true;
                        }
                    }
                }
            }
            // With no panel open, or on any platform other than Android, the default back handling
            // runs.
            return base.OnBackButtonPressed();
        }
    }
}
