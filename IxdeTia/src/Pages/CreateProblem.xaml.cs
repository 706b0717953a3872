/*
 * Screen for creating a problem, bound to the locator's AddProblem view model. Once the board
 * system raises DidEnumerateMoonBoard, it receives that view model's CurrentProblem. On unload the
 * handler is detached, and the view model may be unregistered.
 */
using System;
using GalaSoft.MvvmLight.Ioc;
using IxdeTia.UI;
using IxdeTia.ViewModels;
using Xamarin.Forms;

namespace IxdeTia.Pages
{
    public partial class CreateProblem : MoonContentPage
    {
        public CreateProblem()
        {
           
        }

        protected override void Initialize()
        {
            this.BindingContext = App.Locator.AddProblem;
            // BindingContext is set first so XAML bindings resolve against the view model, and
            // MoonboardRenderer is usable only after this call.
            InitializeComponent();
            MoonboardRenderer.MoonboardSystem.BindingContext = BindingContext;
            MoonboardRenderer.MoonboardSystem.DidEnumerateMoonBoard += MoonboardSystem_DidEnumerateMoonBoard;

        }

        void MoonboardSystem_DidEnumerateMoonBoard(object sender, EventArgs e)
        {
            MoonboardRenderer.MoonboardSystem.NewProblem = App.Locator.AddProblem.CurrentProblem;
        }

        protected override void OnUnLoading()
        {
            MoonboardRenderer.MoonboardSystem.DidEnumerateMoonBoard -= MoonboardSystem_DidEnumerateMoonBoard;
            // Unregisters the view model only while the navigation service still reports this page
            // as current.
            if (App.AppNavigationService.CurrentPageKey == nameof(CreateProblem))
            {
                SimpleIoc.Default.Unregister<CreateProblemViewModel>(App.Locator.AddProblem);
            }
            base.OnUnLoading();
        }

        protected override bool OnBackButtonPressed()
        {
            if (Device.RuntimePlatform != Device.iOS)
            {
                // Outside iOS, an open option panel is closed and returning true consumes the back
                // press, so the page stays.
                if (App.Locator.AddProblem.ShowOptionPanel)
                {
                    App.Locator.AddProblem.ShowOptionPanel = false;
                    return true;
                }
            }
            return base.OnBackButtonPressed();
        }
    }
}
