/*
 * Registers the app's view models in the default SimpleIoc container and exposes each one as a
 * property for bindings and for code such as App.Locator.Logbook. Registration happens once, in
 * the static constructor, before any property is read. Each property asks the container again on
 * every read, and SimpleIoc hands back the same instance per type. So state, and any
 * PropertyChanged raised through the locator, reach the view model the pages are bound to.
 */
using GalaSoft.MvvmLight.Ioc;

namespace IxdeTia.ViewModels
{
    public class ViewModelLocator
    {
        /// <summary>
        /// Types are only registered here, not built. Each view model's constructor runs on its
        /// first GetInstance and takes parameters such as INavigationService from the same
        /// container, so those must be registered before then. A property added for a type not
        /// registered here throws when read.
        /// </summary>
        static ViewModelLocator()
        {
            SimpleIoc.Default.Register<HomeViewModel>();
            // MoonboardViewModel switches the shared moonboard system to view mode when built, so
            // that happens on the first read of Moonboard.
            SimpleIoc.Default.Register<MoonboardViewModel>();
            SimpleIoc.Default.Register<LogbookViewModel>();
            SimpleIoc.Default.Register<MessagingViewModel>();
            SimpleIoc.Default.Register<MyListsViewModel>();
            SimpleIoc.Default.Register<CreateProblemViewModel>();
            SimpleIoc.Default.Register<ApiViewModel>();
            SimpleIoc.Default.Register<BrowserViewModel>();
            SimpleIoc.Default.Register<RankingViewModel>();
            SimpleIoc.Default.Register<SetupViewModel>();
            SimpleIoc.Default.Register<PreAuthorisationViewModel>();
            SimpleIoc.Default.Register<MyMoonboardViewModel>();
            SimpleIoc.Default.Register<ContactsViewModel>();
            SimpleIoc.Default.Register<HoldsetupViewModel>();
            SimpleIoc.Default.Register<TimerViewModel>();
            SimpleIoc.Default.Register<TimersViewModel>();
            SimpleIoc.Default.Register<UserProfileViewModel>();
            SimpleIoc.Default.Register<ManageProblemViewModel>();
            SimpleIoc.Default.Register<AssessementViewModel>();
            SimpleIoc.Default.Register<BetaVideoViewModel>();
            SimpleIoc.Default.Register<ProblemManagerViewModel>();
            // The modeller loads holds in its constructor, so that load happens on the first read
            // of MoonboardModeller, not here.
            SimpleIoc.Default.Register<MoonBoardModellerViewModel>();
            SimpleIoc.Default.Register<MoonBoardDirectoryViewModel>();
            SimpleIoc.Default.Register<MyProfileViewModel>();
            SimpleIoc.Default.Register<MastersViewModel>();
        }

        /// <summary>
        /// Property names do not always match the type: MoonBoardMasters returns MastersViewModel
        /// and AddProblem returns CreateProblemViewModel.
        /// </summary>
        public MastersViewModel MoonBoardMasters => SimpleIoc.Default.GetInstance<MastersViewModel>();
        public MyProfileViewModel MyProfile => SimpleIoc.Default.GetInstance<MyProfileViewModel>();
        public MoonBoardDirectoryViewModel MoonBoardDirectory => SimpleIoc.Default.GetInstance<MoonBoardDirectoryViewModel>();
        public MoonBoardModellerViewModel MoonboardModeller => SimpleIoc.Default.GetInstance<MoonBoardModellerViewModel>();
        public ProblemManagerViewModel ProblemManager => SimpleIoc.Default.GetInstance<ProblemManagerViewModel>();
        public BetaVideoViewModel BetaVideo => SimpleIoc.Default.GetInstance<BetaVideoViewModel>();
        public AssessementViewModel Assessment => SimpleIoc.Default.GetInstance<AssessementViewModel>();
        public ManageProblemViewModel ManageProblem => SimpleIoc.Default.GetInstance<ManageProblemViewModel>();
        public UserProfileViewModel UserProfile => SimpleIoc.Default.GetInstance<UserProfileViewModel>();
        public RankingViewModel Ranking => SimpleIoc.Default.GetInstance<RankingViewModel>();
        public TimerViewModel Timer => SimpleIoc.Default.GetInstance<TimerViewModel>();
        public HoldsetupViewModel Holdsetup => SimpleIoc.Default.GetInstance<HoldsetupViewModel>();
        public MyMoonboardViewModel MyMoonboard => SimpleIoc.Default.GetInstance<MyMoonboardViewModel>();
        public PreAuthorisationViewModel PreAuthorisation => SimpleIoc.Default.GetInstance<PreAuthorisationViewModel>();
        public TimersViewModel Timers => SimpleIoc.Default.GetInstance<TimersViewModel>();
        public MyListsViewModel MyLists => SimpleIoc.Default.GetInstance<MyListsViewModel>();
        public BrowserViewModel Browser => SimpleIoc.Default.GetInstance<BrowserViewModel>();
        public ApiViewModel API => SimpleIoc.Default.GetInstance<ApiViewModel>();
        public CreateProblemViewModel AddProblem => SimpleIoc.Default.GetInstance<CreateProblemViewModel>();
        public HomeViewModel Home => SimpleIoc.Default.GetInstance<HomeViewModel>();
        public MoonboardViewModel Moonboard => SimpleIoc.Default.GetInstance<MoonboardViewModel>();
        /// <summary>
        /// Training and Messaging both resolve MessagingViewModel, so they share one instance and
        /// its state.
        /// </summary>
        public MessagingViewModel Training => SimpleIoc.Default.GetInstance<MessagingViewModel>();
        public SetupViewModel Setup => SimpleIoc.Default.GetInstance<SetupViewModel>();
        public LogbookViewModel Logbook => SimpleIoc.Default.GetInstance<LogbookViewModel>();
        public ContactsViewModel Contacts => SimpleIoc.Default.GetInstance<ContactsViewModel>();
        public MessagingViewModel Messaging => SimpleIoc.Default.GetInstance<MessagingViewModel>();
    }
}
