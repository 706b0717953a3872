/*
 * Sign-up page bound to the shared pre-authorisation view model: Continue checks every field and
 * either shows the menu panel or asks the view model for an invalid-fields message, while Sign Up
 * starts authorisation with true.
 */
using System;

using IxdeTia.Extensions;
using IxdeTia.UI;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoonSignUp : MoonContentPage
    {
        public MoonSignUp()
        {
            // Set before InitializeComponent so bindings created while loading the XAML already
            // resolve against this view model.
            this.BindingContext = App.Locator.PreAuthorisation;

            InitializeComponent();

            this.BtnContinue.Clicked += (sender, e) =>
            {
                if (this.IsValidated())
                {
                    // switch between the grids
                    App.Locator.PreAuthorisation.ShowMenuPanel = true;
                }
                else
                {
                    App.Locator.PreAuthorisation.ShowInvalidFieldsMessage();
                }
            };

            this.BtnSignUp.Clicked += async (sender, e) => await App.Locator.PreAuthorisation.AuthoriseUserAsync(true);
        }

        bool IsValidated()
        {
            // Each check is stored separately so every Validate call runs, instead of && stopping
            // at the first failure.
            var validUsername = this.TxtUsername.Validate();
            var validPassword = this.TxtPassword.Validate();
            var validFirstname = this.TxtFirstname.Validate();
            var validLastname = this.TxtLastname.Validate();
            var validCity = this.TxtCity.Validate();
            // The country is valid only when the picker has a selected item.
            var validCounty = this.pkrCountry.SelectedItem.IsNotNull();
            var validEmail = this.TxtEmail.Validate();

            return validUsername && validPassword && validFirstname &&
                validLastname && validCity && validCounty && validEmail;
        }
    }
}
