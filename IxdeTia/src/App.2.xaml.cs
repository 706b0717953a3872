/*
 * Sets up the application: it loads the XAML resources, keeps the view-model locator from them in
 * a static field, maps page enum values to page types in PageFactory, initializes the exception
 * analytics service, and shows the home page inside a navigation stack. On start it initializes
 * the circle image renderer, starts App Center with analytics and crash reporting, and registers a
 * Syncfusion license. Pages read their view models through the static Locator, so it has to be
 * assigned before any page is resolved.
 */
using IxdeTia.Pages;
using IxdeTia.Services;
using IxdeTia.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using IxdeTia.Services.Models;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using GalaSoft.MvvmLight.Ioc;
using BralaZo.EntityFactories;
using IxdeTia.EntityFactories;
using ImageCircle.Forms.Plugin;
using IxdeTia.DataViews;

namespace IxdeTia
{
    public partial class App : Application
    {
        #region Properties

        /// <summary>
        /// Pages such as ManageProblem take their binding context from here; the `as` cast leaves
        /// it null if the "Locator" resource has another type.
        /// </summary>
        public static ViewModelLocator Locator;
        public static MyMoonboardView MyMoonboard = null;
        #endregion       

        /// <summary>
        /// Registers the views.
        /// </summary>
        private void RegisterViews()
        {
            // Each call binds an enum value to a page type so that PageFactory.ResolvePage can
            // build the page later; enum and class names differ in some pairs, for example
            // AddBoulderFriend maps to ChooseUser.
            PageFactory.RegisterPage<AddProblem>(PageEnum.AddProblem);
            PageFactory.RegisterPage<ListGrades>(PageEnum.ListGrades);
            PageFactory.RegisterPage<ManageMyMoonboards>(PageEnum.ManageMyMoonboards);
            PageFactory.RegisterPage<ListGenerator3>(PageEnum.ListGenerator3);
            PageFactory.RegisterPage<ManageProblem>(PageEnum.ManageProblem);
            PageFactory.RegisterPage<Problems>(PageEnum.Problems);
            PageFactory.RegisterPage<SendLog>(PageEnum.SendLog);
            PageFactory.RegisterPage<Setup>(PageEnum.Setup);
            PageFactory.RegisterPage<HomePage>(PageEnum.Home);
            PageFactory.RegisterPage<ShareMoonboard>(PageEnum.ShareMoonboards);
            PageFactory.RegisterPage<HoldSetup>(PageEnum.HoldSetup);
            PageFactory.RegisterPage<AddMoonboard>(PageEnum.AddMoonboard);
            PageFactory.RegisterPage<EditMoonboard>(PageEnum.EditMoonboard);
            PageFactory.RegisterPage<ChooseUser>(PageEnum.AddBoulderFriend);
            PageFactory.RegisterPage<Profile>(PageEnum.MyProfile);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="App"/> class.
        /// </summary>
        public App()
        {

            this.InitializeComponent();
            // The resource dictionary is only filled by InitializeComponent, so this line has to
            // follow it.
            Locator = Resources["Locator"] as ViewModelLocator;
            var mylist = ListGeneratorService.GetList("2056", "MoonBoard 2016", false);
           
            // Registration has to come before ResolvePage below, or Home would have no page type
            // to resolve.
            this.RegisterViews();

            // Wait blocks the constructor until the service's initialization task has finished.
            ExceptionAnalyticsService.Instance.Init(this).Wait();
            // Wrapping Home in a NavigationPage lets later pages be pushed onto the stack.
            this.MainPage = new NavigationPage(PageFactory.ResolvePage(PageEnum.Home));                     
        }

        protected override void OnStart()
        {           

            ImageCircleRenderer.Init();
            // The string holds one secret per platform, keyed by platform name.
            AppCenter.Start("android={Your Android App secret here};uwp={Your UWP App secret here};ios={Your iOS App secret here}",typeof(Analytics), typeof(Crashes));
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("{Your Syncfusion license key here}");        
        }
    }
}
