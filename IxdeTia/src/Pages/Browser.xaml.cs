/*
 * Code-behind for a page bound to the shared Browser view model: it shows progress until the web
 * view finishes a navigation, and it opens the user profile with any non-empty data that the web
 * view passes back.
 */
using IxdeTia.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Browser
    {
        public Browser()
        {
            BindingContext = App.Locator.Browser;

            this.InitializeComponent();

            App.Locator.Browser.ShowProgress = true;

            // Non-empty data is used as the user id, which is set only after the navigation is
            // awaited.
            wbvBrowser.RegisterAction(async data =>
            {
                if ( data.IsNotEmpty() )
                {
                    await App.Locator.UserProfile.NavigateToAsync("UserProfile");
                    App.Locator.UserProfile.UserId = data;
                }                
            });
            wbvBrowser.Navigated += WbvBrowser_Navigated;
        }

        private void WbvBrowser_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Every completed navigation clears the progress flag, which is turned on only in the
            // constructor.
            App.Locator.Browser.ShowProgress = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // This removes the handler that the constructor added; nothing here adds it back if
            // the page appears again.
            wbvBrowser.Navigated -= WbvBrowser_Navigated;
        }
    }
}
