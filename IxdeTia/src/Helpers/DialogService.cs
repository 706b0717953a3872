/*
 * Implements the MVVM Light dialog service by showing Xamarin.Forms alerts on the page passed to
 * Initialize. Initialize must be called before any Show method, because each one calls
 * DisplayAlert on that page. Callbacks run only after the alert is dismissed.
 */
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Views;
using System;
using Xamarin.Forms;

namespace IxdeTia.Helpers
{
    public class DialogService : IDialogService
    {
        private Page _dialogPage;
        public void Initialize(Page dialogPage)
        {
            _dialogPage = dialogPage;
        }

        public async Task ShowError(string message, string title, string buttonText, Action afterHideCallback)
        {
            await _dialogPage.DisplayAlert(title, message, buttonText);
            afterHideCallback?.Invoke();
        }

        public async Task ShowError(Exception error, string title, string buttonText, Action afterHideCallback)
        {
            // Shows only the exception's Message, not its type or stack trace.
            await _dialogPage.DisplayAlert(title, error.Message, buttonText);
            afterHideCallback?.Invoke();
        }

        public async Task ShowMessage(string message, string title)
        {
            await _dialogPage.DisplayAlert(title, message, "OK");
        }

        public async Task ShowMessage(string message, string title, string buttonText, Action afterHideCallback)
        {
            await _dialogPage.DisplayAlert(title, message, buttonText);
            afterHideCallback?.Invoke();
        }

        public async Task<bool> ShowMessage(string message, string title, string buttonConfirmText, string buttonCancelText, Action<bool> afterHideCallback)
        {
            // The result is true when the confirm button was pressed and false for cancel; it is
            // passed to the callback and also returned.
            var choice = await _dialogPage.DisplayAlert(title, message, buttonConfirmText, buttonCancelText);
            afterHideCallback?.Invoke(choice);
            return choice;

        }

        public async Task ShowMessageBox(string message, string title)
        {
            await _dialogPage.DisplayAlert(title, message, "OK");
        }
    }
}
