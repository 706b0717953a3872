/*
 * Fetches rankings from the REST service and exposes them for binding: the first entry of a
 * response becomes MyRanking and the remaining entries become Rankings, both assigned on the main
 * thread. A fetch starts on a read of Rankings while it is still null, or from RefreshCommand,
 * which wraps it in the progress indicator. While a request runs, a handler on the shared RestApi
 * instance turns a reported failure into an error message. Without a connection, the error is set
 * directly and nothing is requested. Selecting a row passes its Id to the user profile view model
 * before navigating there.
 */
using GalaSoft.MvvmLight.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using IxdeTia.DataViews;
using IxdeTia.Helpers;
using IxdeTia.Extensions;
using System.Threading.Tasks;

namespace IxdeTia.ViewModels
{
    public class RankingViewModel : BaseViewModel
    {
        private IEnumerable<RankingView> rankings;
        private RankingView myranking;
        private ICommand refreshCommand;
        private ICommand userSelectedCommand;
        private ICommand slideOptionPanelCommand;

        #region ICommands

        /// <summary>
        /// Flips ShowMenuPanel on each call; the string parameter is not used.
        /// </summary>
        public override ICommand SlideOptionPanelCommand => slideOptionPanelCommand ?? (slideOptionPanelCommand = new RelayCommand<string>(it =>
        {
            ShowMenuPanel = !ShowMenuPanel;
        }));

        public ICommand UserSelectedCommand => userSelectedCommand ?? (userSelectedCommand = new RelayCommand<RankingView>(async view =>
        {
            // The profile view model's UserId is assigned before navigating, so the profile page
            // opens for the selected row.
            App.Locator.UserProfile.UserId = view.Id;
            await NavigateToAsync("UserProfile");
        }));

        public ICommand RefreshCommand => refreshCommand
                ?? (refreshCommand = new RelayCommand(async () =>
                {
                    // The fetch runs only while IsRefreshing is false, and the finally block below
                    // clears that flag.
                    if (!IsRefreshing)
                    {
                        try
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                ShowProgress = true;
                            });
                            await DeviceHelper.Execute(async () => await GetMoonBoardRankingsAsync().ConfigureAwait(false));
                        }
                        finally
                        {
                            // The finally block hides the progress indicator and resets
                            // IsRefreshing even when the fetch throws, so the list can be pulled
                            // again.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                ShowProgress = false;
                            });
                            IsRefreshing = false;
                        }
                    }
                }));
        #endregion

        private async Task GetMoonBoardRankingsAsync()
        {
            if (App.IsConnected)
            {
                HasError = false;
                // The failure handler is attached only for this request and detached in the
                // finally block, so repeated fetches never leave more than one subscription
                // behind.
                RestApi.Instance.RequestDidFail += Instance_RequestDidFail;
                try
                {
                    var rankings = await RestApi.Instance.GetMoonboardRankingsAsync().ConfigureAwait(false);
                    // A null or empty response leaves MyRanking and Rankings unchanged. For
                    // example, five entries give MyRanking the first entry and Rankings the other
                    // four.
                    if (rankings.IsNotNull() && rankings.Count > 0)
                    {
                        // Because of ConfigureAwait(false) above, this code may run on a pool
                        // thread, so the bound properties are assigned on the main thread.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            MyRanking = rankings.First();
                            Rankings = rankings.Skip(1);
                        });
                    }
                }
                finally
                {
                    RestApi.Instance.RequestDidFail -= Instance_RequestDidFail;
                }
            }
            else
            {
                HasError = true;
                ErrorMessage = TextResources.MessageNoConnection;
            }
        }

        /// <summary>
        /// Raised by RestApi while this view model is subscribed; it replaces any message with the
        /// timeout text and flags the error.
        /// </summary>
        private void Instance_RequestDidFail(object sender, string e)
        {
            HasError = true;
            ErrorMessage = TextResources.MessageUnknownErrorTimeout;
        }

        #region Public Methods
        /// <summary>
        /// The first read starts the fetch and returns null; the result is assigned on the main
        /// thread afterwards. (Waiting here on the main thread would never end: the fetch's own
        /// continuations need that thread.)
        /// </summary>
        public IEnumerable<RankingView> Rankings
        {
            get
            {
                if (rankings.IsNull())
                {
                    // The task is discarded. While rankings stays null, for example after an empty
                    // response, each read starts another fetch.
                    _ = GetMoonBoardRankingsAsync();
                }
                return rankings;
            }
            set
            {
                rankings = value;
                RaisePropertyChanged(() => Rankings);
            }
        }

        public RankingView MyRanking
        {
            get => myranking;
            set
            {
                myranking = value;
                RaisePropertyChanged(() => MyRanking);
            }
        }

        public RankingViewModel(INavigationService navigationService) : base(navigationService)
        {
        }
        #endregion

    }
}
