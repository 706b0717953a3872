/*
 * Binds the page to the contacts view model from the app locator, turns polling on and awaits a
 * poll when loaded, then on unloading turns polling and selection off and removes that view model
 * instance from the SimpleIoc container.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IxdeTia.UI;
using GalaSoft.MvvmLight.Ioc;
using IxdeTia.ViewModels;
using System.Threading.Tasks;

namespace IxdeTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Contacts : MoonContentPage
    {
        public Contacts()
        {
            InitializeComponent();

            BindingContext = App.Locator.Contacts;

        }

        protected override async void OnLoaded()
        {
            App.Locator.Contacts.PollForNewContacts = true;
            // ConfigureAwait(false) lets anything after the await run off the UI thread.
            await App.Locator.Contacts.PollForContactsAsync().ConfigureAwait(false);
        }

        protected override void OnUnLoading()
        {
            App.Locator.Contacts.ContactIsSelectable = false;
            App.Locator.Contacts.PollForNewContacts = false;
            SimpleIoc.Default.Unregister<ContactsViewModel>(App.Locator.Contacts);
            // Base unloading runs only after the view model is unregistered.
            base.OnUnLoading();
        }

    }
}
