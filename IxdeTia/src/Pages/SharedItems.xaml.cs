/*
 * Binds the page to the shared messaging view model, turning share-item polling on while the page
 * is loaded and off as it unloads.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SharedItems : IxdeTia.UI.MoonContentPage
    {
        public SharedItems()
        {
            // Set before InitializeComponent so the XAML bindings resolve against this context
            // when they are created.
            this.BindingContext = App.Locator.Messaging;
            InitializeComponent();
        }

        protected override async void OnLoaded()
        {
            App.Locator.Messaging.PollForNewShareItems = true;
            await App.Locator.Messaging.PollForShareItemsAsync();
        }

        protected override void OnUnLoading()
        {
            App.Locator.Messaging.PollForNewShareItems = false;
        }
    }
}
