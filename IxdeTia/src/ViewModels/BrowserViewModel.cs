/*
 * Holds a browser page's title and source address as bindable strings. Each setter raises
 * PropertyChanged only when the value actually changes.
 */
namespace IxdeTia.ViewModels
{
    using GalaSoft.MvvmLight.Views;

    public class BrowserViewModel : BaseViewModel
    {
        /// <summary>
        /// Backing field for the Source property further down.
        /// </summary>
        private string source;
        public string UrlTitle
        {
            get { return urlTitle; }
            set
            {
                if (urlTitle != value)
                {
                    urlTitle = value;
                    RaisePropertyChanged("UrlTitle");
                }
            }
        }
        private string urlTitle;

        public string Source
        {
            get => source;
            set
            {
                if (source != value)
                {
                    source = value;
                    RaisePropertyChanged("Source");
                }
            }
        }

        public BrowserViewModel(INavigationService navigationService) : base(navigationService)
        {
        }
    }
}
