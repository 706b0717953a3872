/*
 * Sign-in page bound to the shared pre-authorisation view model; clicking the button validates
 * both fields, then either starts authorisation or shows the invalid-fields message.
 */
using IxdeTia.UI;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace IxdeTia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoonSignIn 
    {
        public MoonSignIn()
        {
            BindingContext = App.Locator.PreAuthorisation;

            InitializeComponent();

            // Must follow InitializeComponent, which creates the named controls.
            this.BtnSignIn.Clicked += async (sender, args) =>
            {
                // Both fields are validated before combining, so the second still runs when the
                // first fails.
                var userNameValid = this.TxtUsername.Validate();
                var passwordValid = this.TxtPassword.Validate();

                if(userNameValid && passwordValid)
                {
                    await App.Locator.PreAuthorisation.AuthoriseUserAsync();
                }
                else
                {
                    App.Locator.PreAuthorisation.ShowInvalidFieldsMessage();
                }
            };
        }
    }
}
