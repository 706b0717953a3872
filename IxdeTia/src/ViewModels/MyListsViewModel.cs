/*
 * Backs the screen of user-made problem lists for the current hold setup and configuration. It
 * loads the lists that are not deleted from the local repository and lets the user create, delete
 * and share lists, and add problems to or remove them from a list. Each command is a RelayCommand
 * built on first read and cached in a private field. Edits are saved locally with Update and then
 * pushed through App.Locator.API, in most commands only when App.IsConnected. The Moonboard view
 * model is reset where its selection, current problem or cached lists may point at the changed
 * list. MyLists loads itself on first read, and a collection-changed handler keeps MyListsCount in
 * step with later adds and removes.
 */
using IxdeTia.Data.Entities;
using IxdeTia.DataSources;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Shared;
using IxdeTia.Shared.Views;
using Xamarin.Forms;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using GalaSoft.MvvmLight.Views;

namespace IxdeTia.ViewModels
{
    /// <summary>
    /// My lists view model.
    /// </summary>
    public class MyListsViewModel : BaseViewModel
    {
        /// <summary>
        /// The can add tolist.
        /// </summary>
        private bool canAddTolist;

        /// <summary>
        /// The show master progress.
        /// </summary>
        private bool showMasterProgress = false;

        /// <summary>
        /// The selected list.
        /// </summary>
        private MyListView selectedList;

        /// <summary>
        /// The selected contact.
        /// </summary>
        private ContactView selectedContact = null;

        /// <summary>
        /// The selected problem.
        /// </summary>
        private ProblemView selectedProblem = null;


        /// <summary>
        /// The share string.
        /// </summary>
        private string shareString = null;


        /// <summary>
        /// The message text.
        /// </summary>
        private string messageText;


        /// <summary>
        /// My lists.
        /// </summary>
        private ObservableCollection<MyListView> myLists;        


        /// <summary>
        /// Gets or sets my lists.
        /// </summary>
        /// <value>My lists.</value>
        public ObservableCollection<MyListView> MyLists
        {
            get
            {
                // A null field triggers a load. The load is queued through
                // Device.BeginInvokeOnMainThread, so whether myLists is filled before the return
                // below depends on when that delegate runs.
                if (myLists.IsNull())
                {                    
                    RefreshMyListsFromDb();
                }
                return myLists;
            }
            set
            {
                // Only replaces the collection and raises the change. Hooking CollectionChanged is
                // done in RefreshMyListsFromDb, not here. Setting null makes the next read reload
                // from the database.
                myLists = value;
                RaisePropertyChanged("MyLists");  
            }
        }

        /// <summary>
        /// Gets the show lists help.
        /// </summary>
        /// <value>The show lists help.</value>
        public bool ShowListsHelp
        {
            get
            {
                // MyListsCount returns 0 for a collection that is not yet loaded, so the help
                // shows both before loading and when there are no lists.
                return MyListsCount == 0;
            }
        }

        /// <summary>
        /// The my lists count.
        /// </summary>
        private int myListsCount;

        /// <summary>
        /// Gets or sets my lists count.
        /// </summary>
        /// <value>My lists count.</value>
        public int MyListsCount
        {
            get
            {
                // Reads the live collection rather than the myListsCount field, so the value
                // cannot drift from the actual item count.
                return myLists.IsNotNull() ? myLists.Count : 0;
            }
            set
            {
                // The setter's real job is to raise notifications for both the count and its
                // sentence. MyLists_CollectionChanged assigns it whenever the collection changes.
                myListsCount = value;
                RaisePropertyChanged("MyListsCount");
                RaisePropertyChanged("MyListsCountString");
            }
        }

        /// <summary>
        /// Gets the my lists count string.
        /// </summary>
        /// <value>The my lists count string.</value>
        public string MyListsCountString
        {
            get
            {
                // The noun is singular only for exactly one. For example, 1 gives "You currently
                // have 1 list." and 0 gives "You currently have 0 lists."
                return $"You currently have {this.MyListsCount} {(this.MyListsCount == 1 ? "list" : "lists")}.";
            }
        }


        /// <summary>
        /// Gets or sets the current list.
        /// </summary>
        /// <value>The current list.</value>
        public MyListView CurrentList { get; set; }


        /// <summary>
        /// Refreshs my lists from db.
        /// </summary>
        public void RefreshMyListsFromDb()
        {

            // The whole refresh runs through the main-thread dispatcher, because it replaces the
            // bound collection and sets UI flags.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Positional ? parameters bind in order: the Deleted state, the hold setup ApiId,
                // then the configuration id. ifnull treats a null state as 0, so rows with no
                // state are kept. The Select is lazy and runs when the collection is built below.
                // Names are upper-cased, and a null name stays null.
                var lists = App.Workunit.MyListRepository.GetWithRawSql("select * from mylist where ifnull(state, 0) != ? and HoldsetupId = ? and configurationid = ? order by name",
                State.Deleted, App.MyMoonboard.Holdsetup.ApiId, App.MyMoonboard.MoonBoardConfigurationId)
                        .Select(it => new MyListView
                        {
                            Id = it.Id,
                            Name = it.Name?.ToUpper(),
                            HoldsetupId = it.HoldsetupId,
                            ConfigurationId = it.ConfigurationId
                        });

                // Detaches the handler from the collection about to be discarded, so that
                // collection's changes no longer update MyListsCount.
                if (myLists.IsNotNull())
                {
                    myLists.CollectionChanged -= MyLists_CollectionChanged;
                }

                // Assigning through the property raises the MyLists change for bindings.
                MyLists = new ObservableCollection<MyListView>(lists);
                // ShowNoListItems is set from the count at load time. The collection-changed
                // handler updates MyListsCount only, not this flag.
                this.ShowNoListItems = this.myLists.Count == 0;

                // Attached after the collection is built, so only later Add and Remove calls reach
                // the handler.
                myLists.CollectionChanged += MyLists_CollectionChanged;

                // Replacing the collection does not pass through the handler, so the count
                // sentence is raised here by hand.
                RaisePropertyChanged("MyListsCountString");


            });


            
        }

        private void MyLists_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Routes through the MyListsCount setter, which raises both MyListsCount and
            // MyListsCountString.
            MyListsCount = MyLists.Count;
        }



        /// <summary>
        /// The progress text.
        /// </summary>
        private string progressText;

        /// <summary>
        /// Gets or sets the progress text.
        /// </summary>
        /// <value>The progress text.</value>
        public string ProgressText
        {
            get {

                return  progressText;
                }
            set
            {
                // Like the other selection and text setters below, this raises the change even
                // when the value is unchanged.
                if (value != progressText)
                {
                    progressText = value;
                }
                RaisePropertyChanged("ProgressText");
            }
        }

        /// <summary>
        /// Gets or sets the selected contact.
        /// </summary>
        /// <value>The selected contact.</value>
        public ContactView SelectedContact
        {
            get
            {
                return selectedContact;
            }
            set
            {
                if (value != selectedContact)
                {
                    selectedContact = value;
                }
                RaisePropertyChanged("SelectedContact");
            }
        }

        /// <summary>
        /// Gets or sets the selected problem.
        /// </summary>
        /// <value>The selected problem.</value>
        public ProblemView SelectedProblem
        {
            get
            {
                return selectedProblem;
            }
            set
            {
                if (value != selectedProblem)
                {
                    selectedProblem = value;
                }
                RaisePropertyChanged("SelectedProblem");
            }
        }

        /// <summary>
        /// Gets or sets the selected list.
        /// </summary>
        /// <value>The selected list.</value>
        public MyListView SelectedList
        {
            get
            {
                return selectedList;
            }
            set
            {
                if (value != selectedList)
                {
                    selectedList = value;
                }
                RaisePropertyChanged("SelectedList");
            }
        }

        /// <summary>
        /// Gets or sets the share string.
        /// </summary>
        /// <value>The share string.</value>
        public string ShareString
        {
            get
            {
                return shareString;
            }
            set
            {
                if (value != shareString)
                {
                    shareString = value;
                }
                RaisePropertyChanged("ShareString");
            }
        }


        /// <summary>
        /// Gets or sets the message text.
        /// </summary>
        /// <value>The message text.</value>
        public string MessageText
        {
            get
            {
                return messageText;
            }
            set
            {
                if (value != messageText)
                {
                    messageText = value;
                }
                RaisePropertyChanged("MessageText");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance show master progress.
        /// </summary>
        /// <value><c>true</c> if show master progress; otherwise, <c>false</c>.</value>
        public bool ShowMasterProgress
        {
            get { return showMasterProgress; }
            set
            {
                showMasterProgress = value;
                RaisePropertyChanged("ShowMasterProgress");
            }
        }

        /// <summary>
        /// The show no list items.
        /// </summary>
        private bool showNoListItems = false;

        /// <summary>
        /// Gets or sets a value indicating whether show no list items this instance.
        /// </summary>
        /// <value><c>true</c> if show no list items; otherwise, <c>false</c>.</value>
        public bool ShowNoListItems
        {
            get { return showNoListItems; }
            set
            {
                showNoListItems = value;
                RaisePropertyChanged("ShowNoListItems");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can add to list.
        /// </summary>
        /// <value><c>true</c> if can add to list; otherwise, <c>false</c>.</value>
        public bool CanAddToList
        {
            get { return canAddTolist; }
            set
            {
                canAddTolist = value;
                RaisePropertyChanged("CanAddToList");
            }

        }

        /// <summary>
        /// The my new list.
        /// </summary>
        private MyListView myNewList;

        /// <summary>
        /// Gets or sets my new list.
        /// </summary>
        /// <value>My new list.</value>
        public MyListView MyNewList
        {
            get
            {
                // Built lazily with the current board's hold setup and configuration ids. After
                // UpdateMyListCommand sets it to null, the next read starts a fresh blank list
                // tied to whatever board is then current.
                if (myNewList.IsNull())
                {
                    myNewList = new MyListView
                    {
                        HoldsetupId = App.MyMoonboard.Holdsetup.ApiId,
                        ConfigurationId = App.MyMoonboard.MoonBoardConfigurationId
                    };
                }
                return myNewList;
            }
            set
            {
                myNewList = value;
                RaisePropertyChanged("MyNewList");
            }
        }

        /// <summary>
        /// Gets the moon menu command.
        /// </summary>
        /// <value>The moon menu command.</value>
        public ICommand MoonMenuCommand
        {
            get
            {
                // The string argument picks the action: "Refresh" and "Reset" are handled here,
                // and any other string is passed to NavigateToAsync as a navigation target.
                return moonMenuCommand ?? (moonMenuCommand = new RelayCommand<string>(async it =>
                {
                    if (it == "Refresh")
                    {
                        if (App.IsConnected)
                        {
                            try
                            {
                                // Pushes local list changes first, then fetches the user's lists.
                                // The finally block hides the progress indicator even if either
                                // call throws.
                                ShowMasterProgress = true;
                                await App.Locator.API.PushMyListsAsync();
                                await App.Locator.API.CallGetUserListsAsync();

                            }
                            finally
                            {
                                ShowMasterProgress = false;
                            }

                        }
                        else
                        {
                            // When offline, Refresh only shows the no-connection message and
                            // changes nothing.
                            ShowNoConnectionMessage();
                        }
                    }
                    else if (it == "Reset")
                    {
                        await ResetMyListsAsync();
                    }
                    else
                    {
                        await NavigateToAsync(it);
                    }
                }));
            }
        }

        private ICommand moonMenuCommand;



        /// <summary>
        /// Gets the problem selected command.
        /// </summary>
        /// <value>The problem selected command.</value>
        public ICommand ProblemSelectedCommand
        {
            get
            {
                // A null argument does nothing. Otherwise the problem is looked up by ApiId in
                // ProblemsDataSource. If it is not found there, only a message naming the problem
                // is shown.
                return problemSelectedCommand ?? (problemSelectedCommand = new RelayCommand<ProblemView>(async view =>
                {
                    if (view.IsNotNull())
                    {
                        var problem = ProblemsDataSource.Instance.Find(view.ApiId);

                        if (problem.IsNotNull())
                        {
                            ShowMasterProgress = true;

                            await Task.Delay(300);

                            // These resets run before FindIndex and AssignProblemToCurrent, so the
                            // index is taken after the ProblemsDataSource filters have been
                            // cleared.
                            ProblemsDataSource.Instance.ResetFilters();
                            App.Locator.Moonboard.ResetFiltersAndSortToDefault();
                            App.Locator.Moonboard.ResetProblemListVars();

                            // Requires view.MyList to be set. The Moonboard view model is told
                            // which list, by name, the problem was opened from.
                            App.Locator.Moonboard.SelectedList = view.MyList.Name;
                            App.Locator.Moonboard.ProblemIndex = ProblemsDataSource.Instance.FindIndex(view.ApiId);

                            App.Locator.Moonboard.AssignProblemToCurrent(problem, null);

                            App.Locator.Moonboard.CloseAllPanels();
                            ShowMasterProgress = false;
                            // Returns to the previous page once the Moonboard view model points at
                            // the chosen problem and its panels are closed.
                            NavigateBack();
                        }
                        else
                        {
                            ShowMessage(string.Format(TextResources.MessageListProblemNotCurrent, view.Name));
                        }
                    }

                }));
            }
        }

        private ICommand problemSelectedCommand;

        /// <summary>
        /// Gets the prepare to share list command.
        /// </summary>
        /// <value>The prepare to share list command.</value>
        public ICommand PrepareToShareListCommand
        {
            get
            {
                // Only lists holding at least one problem can be shared; an empty list shows a
                // message. The chosen list is kept in SelectedList, where ShareList and
                // ShareListCommand read it. Contacts are made selectable on the Contacts tab
                // before navigating there.
                return prepareToshareListCommand ?? (prepareToshareListCommand = new RelayCommand<MyListView>(async view =>
                {
                    if (view.Count > 0)
                    {
                        SelectedList = view;
                        App.Locator.Contacts.ContactIsSelectable = true;
                        App.Locator.Contacts.SelectTab(ContactsViewModel.TabType.Contacts);
                        await NavigateToAsync(NavigationPages.Contacts);
                    }
                    else
                    {
                        ShowMessage(TextResources.MessageMyListsShareNoProblems);
                    }
                }));
            }
        }

        private ICommand prepareToshareListCommand;


        /// <summary>
        /// Gets the share list command.
        /// </summary>
        /// <value>The share list command.</value>
        public ICommand ShareListCommand
        {
            get
            {
                // The command's argument is not read; the list comes from SelectedList and the
                // recipient from SelectedContact.
                return shareListCommand ?? (shareListCommand = new RelayCommand<MyListView>(view =>
                {
                    // With no contact selected the command does nothing and shows nothing.
                    if (SelectedContact.IsNotNull())
                    {
                        var contactString = $"{SelectedContact.Firstname} {SelectedContact.Lastname}";


                        // The message text must pass the 5-to-40 length check before any
                        // confirmation is shown. For example, a 3-character message shows
                        // MessageInvalidMessageText formatted with 5 and 40.
                        if (MessageText.IsBetweenMinAndMaxLength(5, 40))
                        {

                            // Nothing is sent unless the user confirms. All network work happens
                            // inside this callback.
                            ShowConfirmation(string.Format(TextResources.ConfirmShareList, SelectedList.Name, contactString), async share =>
                            {
                                if (share)
                                {
                                    try
                                    {


                                        // Connectivity is checked only after confirmation, inside
                                        // the try. The finally still clears ShowProgress on the
                                        // offline path.
                                        if (App.IsConnected)
                                        {
                                            ShowProgress = true;
                                            ProgressText = string.Format(TextResources.MyListsViewModelProgressText, SelectedList.Name, contactString);

                                            // The payload takes its board ids from the current
                                            // board, the list name, MessageText as the
                                            // description, the list Color as Meta and the
                                            // contact's UserId as recipient. Items holds the
                                            // ApiIds of the list's problems, captured into a new
                                            // list at this moment.
                                            var shareView = new ShareView<int>
                                            {
                                                HoldsetupId = App.MyMoonboard.Holdsetup.ApiId,
                                                ConfigurationId = App.MyMoonboard.MoonBoardConfigurationId,
                                                Name = SelectedList.Name,
                                                Description = MessageText,
                                                Meta = SelectedList.Color,
                                                ToId = SelectedContact.UserId,
                                                Items = new List<int>(SelectedList.Select(it => it.ApiId)),
                                                OfType = ShareType.Problem
                                            };

                                            var response = await RestApi.Instance.ShareItemAsync(shareView);

                                            // Success requires both a non-null response and
                                            // ApiStatus.Ok. Then all share state is cleared and
                                            // the option panel is closed, so the next share starts
                                            // empty.
                                            if (response.IsNotNull() && response.Status == ApiStatus.Ok)
                                            {
                                                ShowMessage(string.Format(TextResources.MessageAddShareSuccess, shareView.Name, contactString));
                                                SelectedContact = null;
                                                SelectedList = null;
                                                MessageText = null;
                                                ShareString = null;
                                                ShowOptionPanel = false;
                                            }
                                            else
                                            {
                                                // On failure the server's own message is preferred.
                                                // A generic unknown-error message is used only when
                                                // there is no response at all.
                                                if (response.IsNotNull())
                                                {
                                                    ShowMessage(response.Message);
                                                }
                                                else
                                                {
                                                    ShowMessage(TextResources.MessageUnknownError);
                                                }
                                            }

                                        }
                                        else
                                        {
                                            ShowNoConnectionMessage();
                                        }
                                    }
                                    finally
                                    {
                                        ShowProgress = false;
                                    }


                                }
                            });
                        }
                        else
                        {
                            ShowMessage(string.Format(TextResources.MessageInvalidMessageText, 5, 40));
                        }
                    }
                }));
            }
        }

        private ICommand shareListCommand;


        /// <summary>
        /// Resets my lists asynchronous.
        /// </summary>
        /// <returns>The my lists asynchronous.</returns>
        private async Task ResetMyListsAsync()
        {
            // Does nothing but show a message when offline, so local lists are never wiped without
            // a chance to refetch.
            if (App.IsConnected)
            {
                IsRefreshing = true;
                ShowMasterProgress = true;
                // Local lists are deleted and the MyListLastInserted setting is cleared and saved
                // before the try. If the fetch below fails, the local lists stay deleted.
                App.Workunit.MyListRepository.DeleteAll();

                App.Settings.MyListLastInserted = null;
                App.Settings.Update();

                try
                {
                    await App.Locator.API.CallGetUserListsAsync();
                }
                finally
                {
                    // Both busy flags are cleared whether or not the fetch throws.
                    IsRefreshing = false;
                    ShowMasterProgress = false;
                }

            }
            else
            {
                ShowNoConnectionMessage();
            }
        }


        /// <summary>
        /// Shares the list.
        /// </summary>
        /// <param name="view">View.</param>
        public void ShareList(ContactView view)
        {                    
            // Requires SelectedList to be set already, as PrepareToShareListCommand does. Example:
            // list "Project" and contact first name A, last name B give "SHARE LIST PROJECT WITH A
            // B".
            SelectedContact = view;
            ShareString = $"share list {SelectedList.Name} with {SelectedContact.Firstname} {SelectedContact.Lastname}".ToUpper();
            ShowOptionPanel = true;
        }

        /// <summary>
        /// Gets the add to list command.
        /// </summary>
        /// <value>The add to list command.</value>
        public ICommand AddToListCommand
        {
            get
            {
                // Does nothing unless both the list and the base CurrentProblem are set.
                return addToListCommand ?? (addToListCommand = new RelayCommand<MyListView>(view =>
                {
                    // Only exceptions from the synchronous part land in the empty catch.
                    // Exceptions inside the async delegate passed to BeginInvokeOnMainThread do
                    // not reach it.
                    try
                    {
                        if (view.IsNotNull() && CurrentProblem.IsNotNull())
                        {

                            // A true result from AddProblem is treated as the problem already
                            // being in the list, which leads to the message in the else branch.
                            // False leads to saving and pushing.
                            if (!view.AddProblem(CurrentProblem))
                            {



                                // The list is marked Updated and saved before the push, so the
                                // push has a changed row to send.
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    view.State = State.Updated;
                                    view.Update();

                                    if (App.IsConnected)
                                    {
                                        await App.Locator.API.PushMyListsAsync();
                                    }

                                    if (App.IsLoaded<MoonboardViewModel>())
                                    {
                                        // This name check is case-sensitive, unlike the
                                        // lower-cased comparison in DeleteListCommand. The
                                        // Moonboard's current problem list is cleared only for
                                        // that list and only while its datasource filter is All.
                                        if (view.Name == AppSettings.RecentProblemListName &&
                                            App.Locator.Moonboard.DatasourceFilter == FilterDatasourceEnumProxy.All)
                                        {
                                            App.Locator.Moonboard.CurrentProblemList.Clear();
                                        }

                                        // Clearing the Moonboard view model's MyLists happens for
                                        // every list, not just the recent one.
                                        App.Locator.Moonboard.MyLists = null;
                                    }
                                });
                            }
                            else
                            {
                                ShowMessage(string.Format(TextResources.MessageProblemExistsInList, CurrentProblem.Name, view.Name));
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //do nothing
                    }
                }));
            }
        }

        private ICommand addToListCommand;


        /// <summary>
        /// Gets the delete list command.
        /// </summary>
        /// <value>The delete list command.</value>
        public ICommand DeleteListCommand
        {
            get
            {
                // A null argument does nothing. Lists whose name matches RecentProblemListName,
                // ignoring case, get a different confirmation text and are emptied rather than
                // deleted.
                return deleteListCommand ?? (deleteListCommand = new RelayCommand<MyListView>(view =>
                {
                    if (view.IsNotNull())
                    {
                        var isBookmarked = view.Name.ToLower() == AppSettings.RecentProblemListName.ToLower();
                        
                        var message = isBookmarked ? 
                            string.Format(TextResources.ConfirmDeleteListBookmarked, view.Name) : 
                            string.Format(TextResources.ConfirmDeleteList, view.Name);

                        ShowConfirmation(message, confirmDelete =>
                        {
                            if (confirmDelete)
                            {
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    // Accessed without the IsLoaded check used further down.
                                    App.Locator.Moonboard.RefreshProblemList = true;

                                    // Problem rows for the list id are removed in the repository
                                    // before the view's own items are cleared and the list row is
                                    // saved.
                                    App.Workunit.MyListRepository.DeleteProblems(view.Id);

                                    // The recent list is kept with state Updated. Any other list
                                    // becomes Deleted, which the query in RefreshMyListsFromDb
                                    // filters out.
                                    view.State = isBookmarked ? State.Updated : State.Deleted;
                                    view.Clear();
                                    view.Update();

                                    // Only non-recent lists leave MyLists. The emptied recent list
                                    // stays visible, and the handler updates MyListsCount on
                                    // removal.
                                    if (view.Name.ToLower() != AppSettings.RecentProblemListName.ToLower())
                                    {
                                        MyLists.Remove(view);
                                    }


                                    // CurrentList is dropped only when no lists remain, not when
                                    // the deleted list was the current one.
                                    if (MyLists.Count == 0)
                                    {
                                        CurrentList = null;
                                    }

                                    if (App.IsLoaded<MoonboardViewModel>())
                                    {
                                        // If the Moonboard view model was showing the deleted
                                        // list, compared by name ignoring case, its index and
                                        // current problem are reset.
                                        if (view?.Name.ToUpper() == App.Locator.Moonboard.SelectedList?.ToUpper())
                                        {
                                            App.Locator.Moonboard.ProblemIndex = 0;
                                            App.Locator.Moonboard.CurrentProblem = null;
                                        }

                                        App.Locator.Moonboard.MyLists = null;
                                        App.Locator.Moonboard.ClearCurrentList(true);
                                    }

                                    // The push comes last, after local state and the Moonboard
                                    // view model have been updated.
                                    if (App.IsConnected)
                                    {
                                        await App.Locator.API.PushMyListsAsync();
                                    }
                                });
                            }

                        });
                    }
                }));
            }
        }

        private ICommand deleteListCommand;

        /// <summary>
        /// Gets the update my list command.
        /// </summary>
        /// <value>The update my list command.</value>
        public ICommand UpdateMyListCommand
        {
            get
            {
                return updateMyListCommand ?? (updateMyListCommand = new RelayCommand(() =>
                {
                    // IsValid decides acceptance; an invalid list only shows
                    // MessageAddNewListInvalid and keeps the typed values.
                    if (MyNewList.IsValid)
                    {


                        MyNewList.Update();
                        // The saved list is added at once, which updates the count through the
                        // handler. RefreshMyListsFromDb then replaces the whole collection with
                        // the database contents, in name order, once its queued work runs.
                        MyLists.Add(MyNewList);
                        ShowOptionPanel = false;


                        // Setting null makes the MyNewList getter build a fresh blank list on its
                        // next read.
                        MyNewList = null;
                        RefreshMyListsFromDb();

                        // Set directly because a list was just added, without waiting for the
                        // queued refresh.
                        this.ShowNoListItems = false;

                        RaisePropertyChanged("MyListsCountString");
                    }
                    else
                    {
                        ShowMessage(TextResources.MessageAddNewListInvalid);
                    }

                }));
            }
        }

        private ICommand updateMyListCommand;

        /// <summary>
        /// Gets the remove from list command.
        /// </summary>
        /// <value>The remove from list command.</value>
        public ICommand RemoveFromListCommand
        {
            get
            {
                // Needs both the problem and its owning list. The list is marked Updated and saved
                // before RemoveProblem is called on it.
                return removeFromListCommand ?? (removeFromListCommand = new RelayCommand<ProblemView>(async pv =>
                {
                    if (pv.IsNotNull() && pv.MyList.IsNotNull())
                    {
                        pv.MyList.State = State.Updated;
                        pv.MyList.Update();
                        pv.MyList.RemoveProblem(pv);

                        if (App.IsLoaded<MoonboardViewModel>())
                        {
                            // The Moonboard view model's current problem is reset only when its
                            // name matches the removed problem's name, ignoring case. Its problem
                            // list is cleared either way.
                            if (App.Locator.Moonboard.CurrentProblem.IsNotNull())
                            {
                                if (pv?.Name.ToUpper() == App.Locator.Moonboard.CurrentProblem.Name.ToUpper())
                                {
                                    App.Locator.Moonboard.ProblemIndex = 0;
                                    App.Locator.Moonboard.CurrentProblem = null;
                                }
                            }

                            App.Locator.Moonboard.CurrentProblemList.Clear();
                        }

                        // Detaches the problem from the list once removal and Moonboard updates
                        // are done.
                        pv.MyList = null;
                        // Pushes without checking App.IsConnected. ConfigureAwait(false) has no
                        // effect on later code, because nothing follows it.
                        await App.Locator.API.PushMyListsAsync().ConfigureAwait(false);
                    }


                }));
            }
        }

        private ICommand removeFromListCommand;


        /// <summary>
        /// Initializes a new instance of the <see cref="T:IxdeTia.ViewModels.MyListsViewModel"/> class.
        /// </summary>
        /// <param name="navigationService">Navigation service.</param>
        public MyListsViewModel(INavigationService navigationService)
            :base(navigationService)
        {
            
        }
    }
}
