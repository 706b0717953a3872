/*
 * Backs a contacts screen with four tabs: searching users, approved contacts, pending requests and
 * blocked users. Search results come straight from the REST API and are shown grouped by the
 * FirstCharacter key of each last name. The three contact lists are built lazily from the local
 * contact repository, filtered by status, into the same kind of grouping. Each action command asks
 * for confirmation where needed, calls the API and, on an Ok status, edits the in-memory groups,
 * the local database row and the empty-list flags in that order. RefreshContactsListAsync, which
 * the refresh command, the block command and the polling loop share, fetches changes since the two
 * timestamps kept in App.Settings and advances them.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using IxdeTia.Data;
using IxdeTia.Data.Entities;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Helpers;
using IxdeTia.Shared;
using IxdeTia.Shared.Extensions;
using IxdeTia.Shared.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace IxdeTia.ViewModels
{
    /// <summary>
    /// Commands, lazy group getters and the refresh path all read and write the same three
    /// contact-group collections, so a contact is expected to sit in at most one of them at a time.
    /// </summary>
    public class ContactsViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Backing field for Query; QueryCommand sends it to the API only after the 2 to 15 length
        /// check passes.
        /// </summary>
        private string query;

        /// <summary>
        /// Created on first read by MoonBoardUserGroups and replaced wholesale after each search
        /// that returns users.
        /// </summary>
        private ObservableCollection<Helpers.ExpandableCollection<MoonBoardUserView>> moonBoardUserGroups;
        /// <summary>
        /// These three stay null until their property is first read; that first read fills them
        /// from the database, so assigning them elsewhere skips that load.
        /// </summary>
        private ObservableCollection<MoonBoardContactGroup> moonBoardPendingContactGroups;
        private ObservableCollection<MoonBoardContactGroup> moonBoardApprovedContactGroups;
        private ObservableCollection<MoonBoardContactGroup> moonBoardBlockedContactGroups;

        private bool isBusy = false;
        private bool isUpdating = false;
        /// <summary>
        /// Start true, so the views show their empty-list state until a search or a database load
        /// proves otherwise.
        /// </summary>
        private bool noMatches = true;
        private bool noPendingMoonBoardContacts = true;
        private bool noApprovedMoonBoardContacts = true;
        private bool noBlockedMoonBoardContacts = true;
        /// <summary>
        /// When true, tapping a contact shares a list with it and navigates back instead of opening
        /// the contact's profile.
        /// </summary>
        private bool contactIsSelectable = false;
        private bool isValidSearch = true;

        /// <summary>
        /// Shown by QueryCommand when the API returns no users or a null result.
        /// </summary>
        const string DefaultSearchMessage = "No matches found.";
        private string searchMessage;

        /// <summary>
        /// Only the search tab starts visible, matching the subtitle the constructor sets.
        /// </summary>
        private bool showTabSearch = true;
        private bool showTabContacts = false;
        private bool showTabPending = false;
        private bool showTabBlocked = false;

        /// <summary>
        /// Set only by TabCommand, so until a tab is tapped it keeps the enum default Contacts
        /// (value 0) even though the search tab is the one shown; RefreshCommand reads it to pick
        /// its busy flag.
        /// </summary>
        private TabType selectedTab;

        #endregion Fields

        #region Constructors

        public ContactsViewModel(INavigationService navigationService) : base(navigationService)
        {
            HeaderSubtitle = "Search MoonBoard users";
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// TabCommand converts its string parameter with Enum.Parse, so the command parameters must
        /// spell these names exactly; an unknown name throws ArgumentException.
        /// </summary>
        public enum TabType
        {
            Contacts = 0,
            Search = 1,
            Pending = 2,
            Blocked = 3,
        }

        /// <summary>
        /// This and every other flag or message property below assigns and raises PropertyChanged
        /// only when the value actually changes; Query is the one property here that raises on
        /// every set.
        /// </summary>
        public bool ShowTabBlocked
        {
            get { return showTabBlocked; }
            set
            {
                if (value != showTabBlocked)
                {
                    showTabBlocked = value;
                    RaisePropertyChanged(nameof(ShowTabBlocked));
                }
            }
        }

        public bool ShowTabPending
        {
            get { return showTabPending; }
            set
            {
                if (value != showTabPending)
                {
                    showTabPending = value;
                    RaisePropertyChanged(nameof(ShowTabPending));
                }
            }
        }

        public bool ShowTabSearch
        {
            get { return showTabSearch; }
            set
            {
                if (value != showTabSearch)
                {
                    showTabSearch = value;
                    RaisePropertyChanged(nameof(ShowTabSearch));
                }
            }
        }

        public bool ShowTabContacts
        {
            get { return showTabContacts; }
            set
            {
                if (value != showTabContacts)
                {
                    showTabContacts = value;
                    RaisePropertyChanged(nameof(ShowTabContacts));
                }
            }
        }

        /// <summary>
        /// Clearing every flag first leaves exactly one tab visible once SelectTab turns its tab
        /// back on.
        /// </summary>
        private void HideAllTabs()
        {
            ShowTabSearch = false;
            ShowTabContacts = false;
            ShowTabPending = false;
            ShowTabBlocked = false;
        }

        /// <summary>
        /// Only the visibility flags and the header subtitle change here; selectedTab is not
        /// touched, so callers other than TabCommand leave RefreshCommand's choice of busy flag as
        /// it was.
        /// </summary>
        public void SelectTab(TabType tabType)
        {
            HideAllTabs();
            switch (tabType)
            {
                case TabType.Search:
                    ShowTabSearch = true;
                    HeaderSubtitle = "Search MoonBoard users";
                    break;
                case TabType.Contacts:
                    ShowTabContacts = true;
                    HeaderSubtitle = "MoonBoard users";
                    break;
                case TabType.Blocked:
                    ShowTabBlocked = true;
                    HeaderSubtitle = "Blocked MoonBoard users";
                    break;
                case TabType.Pending:
                    ShowTabPending = true;
                    HeaderSubtitle = "Pending requests";
                    break;
            }
        }

        public ContactView SelectedContact { get; private set; }

        /// <summary>
        /// Loop condition for PollForContactsAsync; it is read both before each refresh and before
        /// each wait, so clearing it during a wait ends the loop when the wait finishes, without
        /// another refresh.
        /// </summary>
        public bool PollForNewContacts { get; set; }

        public string SearchMessage
        {
            get { return searchMessage; }
            set
            {
                if (value != searchMessage)
                {
                    searchMessage = value;
                    RaisePropertyChanged(nameof(SearchMessage));
                }
            }
        }

        public bool NoBlockedMoonBoardContacts
        {
            get { return noBlockedMoonBoardContacts; }
            set
            {
                if (value != noBlockedMoonBoardContacts)
                {
                    noBlockedMoonBoardContacts = value;
                    RaisePropertyChanged(nameof(NoBlockedMoonBoardContacts));
                }
            }
        }

        public bool NoApprovedMoonBoardContacts
        {
            get { return noApprovedMoonBoardContacts; }
            set
            {
                if (value != noApprovedMoonBoardContacts)
                {
                    noApprovedMoonBoardContacts = value;
                    RaisePropertyChanged(nameof(NoApprovedMoonBoardContacts));
                }
            }
        }

        public bool NoPendingMoonBoardContacts
        {
            get { return noPendingMoonBoardContacts; }
            set
            {
                if (value != noPendingMoonBoardContacts)
                {
                    noPendingMoonBoardContacts = value;
                    RaisePropertyChanged(nameof(NoPendingMoonBoardContacts));
                }
            }
        }

        /// <summary>
        /// Drives the busy indicator for search and for sending requests; operations on the contact
        /// lists use IsUpdating instead.
        /// </summary>
        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                if (value != isBusy)
                {
                    isBusy = value;
                    RaisePropertyChanged(nameof(IsBusy));
                }
            }
        }

        public bool IsValidSearch
        {
            get { return isValidSearch; }
            set
            {
                if (value != isValidSearch)
                {
                    isValidSearch = value;
                    RaisePropertyChanged(nameof(IsValidSearch));
                }
            }
        }

        public bool IsUpdating
        {
            get { return isUpdating; }
            set
            {
                if (value != isUpdating)
                {
                    isUpdating = value;
                    RaisePropertyChanged(nameof(IsUpdating));
                }
            }
        }

        public bool NoMatches
        {
            get { return noMatches; }
            set
            {
                if (value != noMatches)
                {
                    noMatches = value;
                    RaisePropertyChanged(nameof(NoMatches));
                }
            }
        }

        public bool ContactIsSelectable
        {
            get { return contactIsSelectable; }
            set
            {
                if (value != contactIsSelectable)
                {
                    contactIsSelectable = value;
                    RaisePropertyChanged(nameof(ContactIsSelectable));
                }
            }
        }

        /// <summary>
        /// The profile path builds a user view carrying only the Id and hands it to
        /// UserProfileCommand; names and status are left at their defaults.
        /// </summary>
        public ICommand ContactSelectedCommand
        {
            get
            {
                return contactSelectedCommand ?? (contactSelectedCommand = new GalaSoft.MvvmLight.Command.RelayCommand<ContactView>((view) =>
                  {
                      if (ContactIsSelectable)
                      {
                          App.Locator.MyLists.ShareList(view);
                          NavigateBack();
                          return;
                      }

                      UserProfileCommand.Execute(new MoonBoardUserView
                      {
                          Id = view.UserId,                          
                      });
                  })); 
            }
        }

        /// <summary>
        /// Ignored while IsRefreshing is already true, so a second tap during a refresh does
        /// nothing; both busy flags are cleared in finally whichever one was set.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return refreshCommand ?? (refreshCommand = new GalaSoft.MvvmLight.Command.RelayCommand(async () =>
                 {
                     if (!IsRefreshing)
                     {
                         try
                         {
                             // List tabs show the lighter IsUpdating indicator and the search tab
                             // shows IsBusy; before any tab is tapped selectedTab is Contacts, so
                             // IsUpdating is used.
                             if (selectedTab == TabType.Contacts || selectedTab == TabType.Pending || selectedTab == TabType.Blocked)
                             {
                                 IsUpdating = true;
                             }
                             else
                             {
                                 IsBusy = true;
                             }

                             await DeviceHelper.Execute(async () =>
                             {
                                 await RefreshContactsListAsync().ConfigureAwait(false);
                             });

                             
                             
                         }
                         finally
                         {
                             IsUpdating = false;
                             IsBusy = false;
                         }
                     }
                 }));
            }
        }

        public ICommand TabCommand
        {
            get {
                return tabCommand ?? (tabCommand = new GalaSoft.MvvmLight.Command.RelayCommand<string>((tab) => {
                    // For example the parameter "Pending" yields TabType.Pending, which is stored
                    // and then shown through SelectTab.
                    selectedTab = (ContactsViewModel.TabType)Enum.Parse(typeof(ContactsViewModel.TabType), tab);
                    SelectTab(selectedTab);
                }));
            }
        }

        public ICommand BlockUserCommand
        {
            get
            {
                // Nothing happens until the user accepts the confirmation; a refusal leaves lists,
                // database and flags untouched.
                return blockUserCommand ?? (blockUserCommand = new GalaSoft.MvvmLight.Command.RelayCommand<ContactView>((view) =>
                {
                    ShowConfirmation(string.Format(TextResources.MessageContactRequestBlock, view.Firstname + " " + view.Lastname), async (blockUser) =>
                    {
                        if (blockUser)
                        {
                            if (App.IsConnected)
                            {
                                IsUpdating = true;
                                // This await has no ConfigureAwait(false), so the group edits that
                                // follow resume on the captured synchronization context.
                                ApiResponse response = await RestApi.Instance.BlockContactAsync(new AddContactView { ContactId = view.UserId });
                                if (response != null && response.Status == ApiStatus.Ok)
                                {
                                    // GetGroupType checks pending, then approved, then blocked; a
                                    // contact already blocked or not listed anywhere is not
                                    // removed from any group.
                                    switch (GetGroupType(view))
                                    {
                                        case GroupType.Approved:
                                            RemoveContactViewFromGroup(MoonBoardApprovedContactGroups, view);
                                            break;
                                        case GroupType.Pending:
                                            RemoveContactViewFromGroup(MoonBoardPendingContactGroups, view);
                                            break;
                                    }

                                    // The status is set before the view is added to the blocked
                                    // list and turned into a user view. The user view carries this
                                    // status into any existing database row, and the climber as
                                    // the one who blocked, so the row is kept.
                                    view.Status = ContactStatus.Blocked;
                                    AddContactViewToGroup(MoonBoardBlockedContactGroups, view);
                                    var blocked = ContactView.ToMoonBoardUserView(view, ContactStatus.Blocked);
                                    blocked.ActionByMoonId = App.Climber.UserId;
                                    UpdateMoonBoardUserDB(blocked, ContactStatus.Blocked);
                                    // When the server returns a timestamp, a refresh first
                                    // fetches whatever else changed, and the timestamp then
                                    // becomes the new update mark. If the timestamp cannot be
                                    // parsed, TryParse sets the mark to DateTime.MinValue.
                                    if (response.Parameter.IsNotNull())
                                    {
                                        await DeviceHelper.Execute(async () =>
                                        {
                                            await RefreshContactsListAsync().ConfigureAwait(false);
                                        });

                                        DateTime.TryParse(response.Parameter.ToString(), out DateTime parsedDate);
                                        App.Settings.ContactListLastUpdated = parsedDate;
                                        App.Settings.Update();
                                    }
                                    
                                    // Recomputed after the groups changed, since removing the last
                                    // contact of a tab should show that tab's empty state.
                                    UpdateNoUserLabels();
                                    ShowMessage(response.Message);
                                }
                                else
                                {
                                    // A non-Ok response with a non-empty message shows that
                                    // message; a null response, or one with no message, falls back
                                    // to the generic error text.
                                    if (response != null && response.Message.IsNotEmpty())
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
                            // Cleared only on the confirmed path, the same path that set it.
                            IsUpdating = false;
                        }
                    });
                }));
            }
        }

        public ICommand ApproveUserCommand
        {
            get
            {
                // Moves a contact into the approved groups after confirmation and a successful API
                // call, then writes the approved status to the local database.
                return approveUserCommand ?? (approveUserCommand = new GalaSoft.MvvmLight.Command.RelayCommand<ContactView>((view) =>
                {
                    ShowConfirmation(string.Format(TextResources.MessageContactRequestApprove, view.Firstname + " " + view.Lastname), async (approveUser) =>
                    {
                        if (approveUser)
                        {
                            if (App.IsConnected)
                            {
                                IsUpdating = true;
                                // ConfigureAwait(false) here means the group edits below run on
                                // whatever thread completes the request.
                                ApiResponse response = await RestApi.Instance.ApproveContactAsync(new AddContactView { ContactId = view.UserId }).ConfigureAwait(false);
                                if (response != null && response.Status == ApiStatus.Ok)
                                {
                                    switch (GetGroupType(view))
                                    {
                                        case GroupType.Pending:
                                            RemoveContactViewFromGroup(MoonBoardPendingContactGroups, view);
                                            break;
                                        case GroupType.Blocked:
                                            RemoveContactViewFromGroup(MoonBoardBlockedContactGroups, view);
                                            break;
                                    }

                                    // After the removals above, GetGroupType returns None unless
                                    // the contact was already approved, so pending, blocked and
                                    // unlisted contacts are all added; the status is set first so
                                    // the stored view reads Approved.
                                    if (GetGroupType(view) != GroupType.Approved)
                                    {
                                        view.Status = ContactStatus.Approved;
                                        AddContactViewToGroup(MoonBoardApprovedContactGroups, view);
                                    }

                                    UpdateNoUserLabels();
                                    // With status Approved the delete branch of
                                    // UpdateMoonBoardUserDB cannot run; an existing row takes the
                                    // converted view's status and a new row gets Approved.
                                    UpdateMoonBoardUserDB(
                                        ContactView.ToMoonBoardUserView(view, ContactStatus.Approved),
                                        ContactStatus.Approved);

                                    ShowMessage(response.Message);
                                }
                                else if (response != null)
                                {
                                    // Unlike the block command, any non-null response shows its
                                    // own message here, even an empty one.
                                    ShowMessage(response.Message);
                                }
                                else
                                {
                                    ShowMessage(TextResources.MessageUnknownError);
                                }
                            }
                            else
                            {
                                ShowNoConnectionMessage();
                            }

                            IsUpdating = false;
                        }

                    });
                }));
            }
        }

        public ICommand DeleteContactCommand
        {
            get
            {
                // The three delete commands share DeleteCommandHelper and differ only in the group
                // collection passed: approved here, blocked and pending below; the helper's result
                // is discarded.
                return deleteContactCommand ?? (deleteContactCommand = new GalaSoft.MvvmLight.Command.RelayCommand<ContactView>(async (view) =>
                {
                   await DeleteCommandHelper(MoonBoardApprovedContactGroups, view);
                }));
            }
        }

        public ICommand DeleteBlockedUserCommand
        {
            get
            {
                return deleteBlockedUserCommand ?? (deleteBlockedUserCommand = new GalaSoft.MvvmLight.Command.RelayCommand<ContactView>(async (view) =>
                {
                    await DeleteCommandHelper(MoonBoardBlockedContactGroups, view);
                }));
            }
        }

        /// <summary>
        /// Returns true only when the server reports Ok and the given collection has no groups left
        /// after the removal; offline and failed calls return false. RequestDidFail is subscribed
        /// only for the length of the request and removed in finally, so a failure raised during
        /// this call shows the token error message.
        /// </summary>
        private async Task<bool> DeleteCommandHelper(ObservableCollection<MoonBoardContactGroup> groups, ContactView view)
        {
            if (!App.IsConnected) {
                ShowNoConnectionMessage();
                return false;
            }

            try
            {
                RestApi.Instance.RequestDidFail += Instance_RequestDidFail;
                IsUpdating = true;

                // The removal request is sent even when the view is not in the given collection;
                // only the local edits depend on where it sits.
                ApiResponse response = await RestApi.Instance.RemoveContactAsync(new AddContactView { ContactId = view.UserId }).ConfigureAwait(false);
                if (response != null && response.Status == ApiStatus.Ok)
                {
                    // Local state changes only after an Ok status, so a failed call leaves the
                    // groups and the database row as they were.
                    RemoveContactViewFromGroup(groups, view);

                    //Delete user from database
                    App.Workunit.ContactRepository.Delete(App.Workunit.ContactRepository.First(it => it.UserId == view.UserId));
                    UpdateNoUserLabels();
                    return groups.Count == 0;
                }
                else if (response != null)
                {
                    ShowMessage(response.Message);
                }
                else
                {
                    ShowMessage(TextResources.MessageUnknownError);
                }
            }
            finally
            {
                RestApi.Instance.RequestDidFail -= Instance_RequestDidFail;
                IsUpdating = false;
            }

            return false;
        }

        public ICommand DeleteUserCommand
        {
            get
            {
                return deleteUserCommand ?? (deleteUserCommand = new GalaSoft.MvvmLight.Command.RelayCommand<ContactView>(async (view) =>
                {
                    await DeleteCommandHelper(MoonBoardPendingContactGroups, view);
                }));
            }
        }

        public ICommand SendContactRequestCommand
        {
            get
            {
                // On success the user leaves the search results and appears as a pending contact,
                // with a database row written first so the pending entry is built from it.
                return sendContactRequestCommand ?? (sendContactRequestCommand = new GalaSoft.MvvmLight.Command.RelayCommand<MoonBoardUserView>((view) =>
                {
                    ShowConfirmation(string.Format(TextResources.MessageContactRequestSend, view.Firstname + " " + view.Lastname), async (sendRequest) =>
                    {
                        if (sendRequest)
                        {
                            if (App.IsConnected)
                            {
                                IsBusy = true;
                                ApiResponse response = await RestApi.Instance.SendContactRequestAsync(new AddContactView { ContactId = view.Id }).ConfigureAwait(false);
                                if (response != null && response.Status == ApiStatus.Ok)
                                {
                                    // With status RequestSent the delete branch cannot run, so a
                                    // row is always returned; a new row gets RequestSent, while an
                                    // existing row takes the status carried by the search result's
                                    // view.
                                    ContactView temp = ContactView.FromEntity(UpdateMoonBoardUserDB(view, ContactStatus.RequestSent));
                                    AddContactViewToGroup(MoonBoardPendingContactGroups, temp);
                                    RemoveFromExpandableGroup(MoonBoardUserGroups, view);
                                    // Each timestamp is seeded from the response only while it is
                                    // still null, so these values become the starting marks that
                                    // later refreshes pass to GetMoonboardContactsAsync, and marks
                                    // set earlier are never overwritten here.
                                    if (App.Settings.ContactListLastInserted == null || App.Settings.ContactListLastUpdated == null)
                                    {
                                        if (App.Settings.ContactListLastInserted == null)
                                        {
                                            App.Settings.ContactListLastInserted = response.Parameter.ToNullableDateTime();
                                        }

                                        if (App.Settings.ContactListLastUpdated == null)
                                        {
                                            App.Settings.ContactListLastUpdated = response.Parameter.ToNullableDateTime();
                                        }

                                        App.Settings.Update();
                                    }

                                    // Set directly because the pending groups now hold at least
                                    // this contact.
                                    NoPendingMoonBoardContacts = false;
                                    ShowMessage(response.Message);
                                }
                                else if (response != null)
                                {
                                    ShowMessage(response.Message);
                                }
                                else
                                {
                                    ShowMessage(TextResources.MessageUnknownError);
                                }
                            }
                            else
                            {
                                ShowNoConnectionMessage();
                            }

                            IsBusy = false;
                        }
                    });
                }));
            }
        }

        public ICommand ClearUsersCommand
        {
            get
            {
                // Resets the search tab to its empty state; the no-matches label is shown again
                // and the message text is blanked.
                return clearUsersCommand ?? (clearUsersCommand = new GalaSoft.MvvmLight.Command.RelayCommand(() =>
                {
                    MoonBoardUserGroups.Clear();
                    NoMatches = true;
                    isBusy = false;
                    SearchMessage = string.Empty;
                }));
            }
        }

        public ICommand QueryCommand
        {
            get
            {
                // A one-character query such as "a" is rejected before any request, marks the
                // search invalid and shows the allowed range.
                return queryCommand ?? (queryCommand = new GalaSoft.MvvmLight.Command.RelayCommand(async () =>
                {
                    try
                    {
                        if (App.IsConnected)
                        {
                            if (!Query.IsBetweenMinAndMaxLength(2, 15))
                            {
                                IsValidSearch = false;
                                ShowMessage(string.Format(TextResources.MessageInvalidQueryText, 2, 15));
                                return;
                            }

                            // Subscribed only after validation, so the length-failure path makes
                            // no request while the handler is attached.
                            RestApi.Instance.RequestDidFail += Instance_RequestDidFail;
                            IsBusy = true;
                            IsValidSearch = true;
                            // Cleared before the request so the no-matches label is hidden while
                            // the search runs.
                            NoMatches = false;
                            var userViews = await RestApi.Instance.QueryUsers(new SearchView { Query = Query }).ConfigureAwait(false);
                            // A null result makes the null-conditional comparison false, so null
                            // and empty results both take the no-matches branch.
                            if (userViews?.Count > 0)
                            {
                                await DeviceHelper.Execute(() =>
                             {
                                 MoonBoardUserGroups.Clear();
                                 NoMatches = false;
                                 IsBusy = false;

                                 // Sorting by last name and then first name before grouping keeps
                                 // each group's members in that order, and groups appear in the
                                 // order their keys first occur in the sorted list. For example
                                 // Baker Ann, Adams Tom and Adams Amy come out as Adams Amy, Adams
                                 // Tom, Baker Ann.
                                 var temps = from it in userViews
                                             orderby it.Lastname, it.Firstname
                                             group it by it.Lastname.FirstCharacter() into grp
                                             select grp;

                                 ObservableCollection<ExpandableCollection<MoonBoardUserView>> contacts = new ObservableCollection<ExpandableCollection<MoonBoardUserView>>();
                                 temps.ForEach(grp =>
                                 {
                                     ExpandableCollection<MoonBoardUserView> temp = new ExpandableCollection<MoonBoardUserView>
                                     {
                                         GroupName = grp.Key,
                                     };

                                     grp.ForEach(user =>
                                     {
                                         temp.Add(user);
                                     });

                                     contacts.Add(temp);
                                 });

                                 // The grouped results are built in a separate collection and
                                 // assigned once, so bindings see one replacement rather than an
                                 // add per group.
                                 MoonBoardUserGroups = contacts;
                             });
                            }
                            else
                            {
                                NoMatches = true;
                                IsBusy = false;
                                SearchMessage = DefaultSearchMessage;
                            }
                        }
                        else
                        {
                            ShowNoConnectionMessage();
                        }
                    }
                    finally
                    {
                        RestApi.Instance.RequestDidFail -= Instance_RequestDidFail;
                        IsBusy = false;
                    }
                }));
            }
        }

        /// <summary>
        /// Shows the same token error text whatever sender or string the failing request reports.
        /// </summary>
        private void Instance_RequestDidFail(object sender, string e)
        {
            ShowMessage(TextResources.MessageGetUserTokenError);
        }

        /// <summary>
        /// Finds the group whose GroupName equals the view's last-name key; a missing group is
        /// created and the collection re-sorted by GroupName so new initials appear in order.
        /// Duplicates are avoided with Contains, which compares ContactView instances, while
        /// removal matches on UserId.
        /// </summary>
        private void AddContactViewToGroup(ObservableCollection<MoonBoardContactGroup> groups, ContactView view)
        {
            var temp = groups.FirstOrDefault(it => it.GroupName == (view.Lastname).FirstCharacter());
            if (temp.IsNull())
            {
                temp = new MoonBoardContactGroup
                {
                    GroupName = view.Lastname.FirstCharacter(),
                };

                groups.Add(temp);

                groups.Sort((a, b) =>
                {
                    return a.GroupName.CompareTo(b.GroupName);
                });
            }

            if (!temp.Contains(view))
            {
                temp.Add(view);
            }
        }

        /// <summary>
        /// Looks up the group from the view's current last name, so an entry stored under a
        /// different key is not found. Removes the entry with the same UserId, drops the group if
        /// it ends up empty, and returns whether an entry was removed.
        /// </summary>
        private bool RemoveContactViewFromGroup(ObservableCollection<MoonBoardContactGroup> groups, ContactView view)
        {
            bool didRemove = false;
            var temp = groups.FirstOrDefault(it => it.GroupName == (view.Lastname).FirstCharacter());
            if (temp.IsNotNull())
            {
                var item = temp.FirstOrDefault(it => it.UserId == view.UserId);
                if (item.IsNotNull())
                {
                    temp.Remove(item);
                    didRemove = true;
                }

                if( temp.Count == 0)
                {
                    groups.Remove(temp);
                }
            }

            return didRemove;
        }

        /// <summary>
        /// Does the same for the search results, matching on Id, and returns whether an entry was
        /// removed.
        /// </summary>
        private bool RemoveFromExpandableGroup(ObservableCollection<ExpandableCollection<MoonBoardUserView>> groups, MoonBoardUserView view)
        {
            bool didRemove = false;
            var temp = groups.FirstOrDefault(it => it.GroupName == (view.Lastname).FirstCharacter());
            if (temp.IsNotNull())
            {
                var item = temp.FirstOrDefault(it => it.Id == view.Id);
                if (item.IsNotNull())
                {
                    temp.Remove(item);
                    didRemove = true;
                }

                if (temp.Count == 0)
                {
                    groups.Remove(temp);
                }
            }

            return didRemove;
        }

        /// <summary>
        /// Scans pending, then approved, then blocked, and returns the first list holding the
        /// UserId; a contact in none of them gives None.
        /// </summary>
        private GroupType GetGroupType(ContactView view)
        {
            var group = (view.Lastname).FirstCharacter();
            foreach (var it in MoonBoardPendingContactGroups)
            {
                foreach (var item in it)
                {
                    if (item.UserId == view.UserId)
                    {
                        return GroupType.Pending;
                    }
                }
            }

            foreach (var it in MoonBoardApprovedContactGroups)
            {
                foreach (var item in it)
                {
                    if (item.UserId == view.UserId)
                    {
                        return GroupType.Approved;
                    }
                }
            }

            foreach (var it in MoonBoardBlockedContactGroups)
            {
                foreach (var item in it)
                {
                    if (item.UserId == view.UserId)
                    {
                        return GroupType.Blocked;
                    }
                }
            }

            return GroupType.None;
        }

        /// <summary>
        /// Keeps the local row in step with a user view and returns the row, or null when it
        /// deletes it. A Blocked status acted on by someone other than the current climber deletes
        /// an existing row. Any other existing row gets the view's names and the view's own Status,
        /// not the status argument. A missing row is inserted with the status argument. For example
        /// a refreshed entry with Status Blocked and another user's ActionByMoonId removes that
        /// contact from the database.
        /// </summary>
        private MoonBoardUser UpdateMoonBoardUserDB(MoonBoardUserView view, ContactStatus status = ContactStatus.RequestSent)
        {
            var user = App.Workunit.ContactRepository.First(it => it.UserId == view.Id);
            if (view.ActionByMoonId != App.Climber.UserId && status == ContactStatus.Blocked && user.IsNotNull())
            {
                App.Workunit.ContactRepository.Delete(user);
                return null;
            }
            else if (user.IsNotNull())
            {
                user.Firstname = view.Firstname;
                user.Lastname = view.Lastname;
                user.Nickname = view.Nickname;
                user.Status = view.Status;
                App.Workunit.ContactRepository.Update(user);
            }
            else
            {
                user = new MoonBoardUser
                {
                    UserId = view.Id,
                    Firstname = view.Firstname,
                    Lastname = view.Lastname,
                    Nickname = view.Nickname,
                    Status = status,
                };
                App.Workunit.ContactRepository.Insert(user);
            }

            return user;
        }

        /// <summary>
        /// A missing row counts as changed, so every user the database does not know yet is
        /// processed by the refresh.
        /// </summary>
        private bool StatusHasChanged(MoonBoardUserView view)
        {
            var user = App.Workunit.ContactRepository.First(it => it.UserId == view.Id);
            if (user.IsNull())
            {
                return true;
            }

            return user.Status != view.Status;
        }

        #endregion Properties

        #region Private Methods

        /// <summary>
        /// Raises PropertyChanged on every set, even when the text is unchanged.
        /// </summary>
        public string Query
        {
            get { return query; }
            set
            {
                query = value;
                RaisePropertyChanged(nameof(Query));
            }
        }

        #endregion Private Methods

        public ObservableCollection<Helpers.ExpandableCollection<MoonBoardUserView>> MoonBoardUserGroups
        {
            // Created empty on first read, so callers such as ClearUsersCommand never see null.
            get { if (moonBoardUserGroups.IsNull()) { moonBoardUserGroups = new ObservableCollection<Helpers.ExpandableCollection<MoonBoardUserView>>(); } return moonBoardUserGroups; }
            set { moonBoardUserGroups = value; RaisePropertyChanged(nameof(MoonBoardUserGroups)); }
        }

        public ObservableCollection<MoonBoardContactGroup> MoonBoardPendingContactGroups
        {
            get
            {
                if (moonBoardPendingContactGroups.IsNull())
                {
                    // The field is assigned before the load, so passing the property itself as the
                    // target returns this new collection instead of recursing into this branch;
                    // outgoing requests are listed with incoming ones.
                    moonBoardPendingContactGroups = new ObservableCollection<MoonBoardContactGroup>();
                    NoPendingMoonBoardContacts = RefreshMoonBoardContactsFromDb(it => it.Status == ContactStatus.Pending || it.Status == ContactStatus.RequestSent, MoonBoardPendingContactGroups);
                }

                return moonBoardPendingContactGroups;
            }
            set { moonBoardPendingContactGroups = value; RaisePropertyChanged(nameof(MoonBoardPendingContactGroups)); }
        }

        public ObservableCollection<MoonBoardContactGroup> MoonBoardApprovedContactGroups
        {
            get
            {
                if (moonBoardApprovedContactGroups.IsNull())
                {
                    // Loaded once, on first read, with contacts whose status is Approved.
                    moonBoardApprovedContactGroups = new ObservableCollection<MoonBoardContactGroup>();
                    NoApprovedMoonBoardContacts = RefreshMoonBoardContactsFromDb(it => it.Status == ContactStatus.Approved, MoonBoardApprovedContactGroups);
                }

                return moonBoardApprovedContactGroups;
            }
            set { moonBoardApprovedContactGroups = value; RaisePropertyChanged(nameof(MoonBoardApprovedContactGroups)); }
        }

        public ObservableCollection<MoonBoardContactGroup> MoonBoardBlockedContactGroups
        {
            get
            {
                if (moonBoardBlockedContactGroups.IsNull())
                {
                    // Loaded once, on first read, with contacts whose status is Blocked.
                    moonBoardBlockedContactGroups = new ObservableCollection<MoonBoardContactGroup>();
                    NoBlockedMoonBoardContacts = RefreshMoonBoardContactsFromDb(it => it.Status == ContactStatus.Blocked, MoonBoardBlockedContactGroups);
                }

                return moonBoardBlockedContactGroups;
            }
            set { moonBoardBlockedContactGroups = value; RaisePropertyChanged(nameof(MoonBoardBlockedContactGroups)); }
        }

        /// <summary>
        /// Clears the target, reads the rows matching the filter, sorts them by last and first
        /// name, groups them by last-name key into ContactView groups, and returns true when no
        /// group was produced, the value the getters store in their No flags.
        /// </summary>
        public bool RefreshMoonBoardContactsFromDb(System.Linq.Expressions.Expression<Func<MoonBoardUser, bool>> filter, ObservableCollection<MoonBoardContactGroup> moonBoardContactGroups)
        {
            moonBoardContactGroups.Clear();
            var orderedGroup = from it in App.Workunit.ContactRepository.Get<MoonBoardUser>(filter)
                               orderby it.Lastname, it.Firstname
                               group it by it.Lastname.FirstCharacter() into grp
                               select grp;

            orderedGroup.ForEach(grp =>
            {
                MoonBoardContactGroup temp = new MoonBoardContactGroup
                {
                    GroupName = grp.Key.ToString()
                };

                grp.ForEach((c) =>
                {
                    ContactView contactView = ContactView.FromEntity(c);
                    temp.Add(contactView);
                });

                moonBoardContactGroups.Add(temp);
            });

            return moonBoardContactGroups.Count == 0;
        }

        /// <summary>
        /// Reading the three properties may trigger a first database load for any list not read
        /// yet.
        /// </summary>
        private void UpdateNoUserLabels()
        {
            NoPendingMoonBoardContacts = MoonBoardPendingContactGroups.Count == 0;
            NoApprovedMoonBoardContacts = MoonBoardApprovedContactGroups.Count == 0;
            NoBlockedMoonBoardContacts = MoonBoardBlockedContactGroups.Count == 0;
        }

        /// <summary>
        /// Runs one refresh, then waits the number of minutes given by
        /// AppSettings.ContactRequestsPollTime, and repeats while PollForNewContacts stays true.
        /// </summary>
        public async Task PollForContactsAsync()
        {
            while (PollForNewContacts)
            {
                await DeviceHelper.Execute(async () =>
                {
                    await RefreshContactsListAsync().ConfigureAwait(false);
                });
                if (PollForNewContacts)
                {
                    await Task.Delay(TimeSpan.FromMinutes(AppSettings.ContactRequestsPollTime));
                }
            }
        }

        /// <summary>
        /// Asks the API for contacts inserted or updated since the two stored marks, advances the
        /// marks to the newest values returned, writes each changed contact to the database and
        /// queues the matching list edits on the main thread. IsRefreshing guards RefreshCommand
        /// against overlapping runs.
        /// </summary>
        private async Task RefreshContactsListAsync()
        {
            try
            {
                // Update Contacts from API
                if (App.IsConnected)
                {
                    IsRefreshing = true;
                    List<MoonBoardUserView> viewsToProcess = await RestApi.Instance.GetMoonboardContactsAsync<List<MoonBoardUserView>>(App.Settings.ContactListLastInserted, App.Settings.ContactListLastUpdated).ConfigureAwait(false);

                    if (viewsToProcess?.Count > 0)
                    {
                        // Descending order puts null dates last, so the first entry has a value
                        // whenever any entry does; inserted dates null, 10:00 and 12:00 give 12:00
                        // as the new mark.
                        var temp = viewsToProcess.OrderByDescending(it => it.DateInserted).FirstOrDefault();
                        if (temp.IsNotNull())
                        {
                            if(temp.DateInserted.HasValue)
                            {
                                App.Settings.ContactListLastInserted = temp.DateInserted.Value;
                            }
                        }

                        temp = viewsToProcess.OrderByDescending(it => it.DateUpdated).FirstOrDefault();
                        if (temp.IsNotNull())
                        {
                            if (temp.DateUpdated.HasValue)
                            {
                                App.Settings.ContactListLastUpdated = temp.DateUpdated.Value;
                            }
                        }

                        // The marks are saved before the entries are applied.
                        App.Settings.Update();
                        viewsToProcess.ForEach(it =>
                        {
                            // The ContactView is built before the database update so it reflects
                            // the API entry as received.
                            ContactView view = ContactView.FromMoonBoardUserView(it);

                            // Entries whose stored status matches the API's status are skipped,
                            // with no database write and no list edit.
                            if (StatusHasChanged(it))
                            {
                                // The database is written on the refresh thread; only the group
                                // collections are touched on the main thread.
                                UpdateMoonBoardUserDB(it, it.Status);

                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // The group is looked up on the main thread before this
                                    // callback changes the lists, so the branches below act on
                                    // where the contact sits at that point.
                                    var eGroup = GetGroupType(view);
                                    // A newly blocked contact is taken out of pending if it is
                                    // there, and only otherwise out of approved.
                                    if (it.Status == ContactStatus.Blocked)
                                    {
                                        if (!RemoveContactViewFromGroup(MoonBoardPendingContactGroups, view))
                                        {
                                            RemoveContactViewFromGroup(MoonBoardApprovedContactGroups, view);
                                        }
                                    }
                                    else if (it.Status == ContactStatus.Pending && eGroup == GroupType.None)
                                    {
                                        AddContactViewToGroup(MoonBoardPendingContactGroups, view);
                                    }
                                    else if (it.Status == ContactStatus.Approved && eGroup != GroupType.Approved)
                                    {
                                        switch (eGroup)
                                        {
                                            case GroupType.Pending:
                                                RemoveContactViewFromGroup(MoonBoardPendingContactGroups, view);
                                                break;
                                            case GroupType.Blocked:
                                                RemoveContactViewFromGroup(MoonBoardBlockedContactGroups, view);
                                                break;
                                        }

                                        AddContactViewToGroup(MoonBoardApprovedContactGroups, view);
                                    }
                                });
                            }
                        });

                        // Queued after the per-entry list edits so the empty-list flags are
                        // recomputed from the updated groups.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            UpdateNoUserLabels();
                        });

                    }
                }
            }
            finally
            {
                // Cleared in finally so a failed request or processing error does not leave
                // RefreshCommand ignoring every later tap.
                IsRefreshing = false;
            }
        }

        #region Fields

        /// <summary>
        /// Caches for the lazily created commands; each command property builds its RelayCommand on
        /// first read and returns the same instance afterwards.
        /// </summary>
        private ICommand queryCommand;
        private ICommand sendContactRequestCommand;
        private ICommand clearUsersCommand;
        private ICommand deleteUserCommand;
        private ICommand deleteContactCommand;
        private ICommand approveUserCommand;
        private ICommand tabCommand;
        private ICommand blockUserCommand;
        private ICommand deleteBlockedUserCommand;
        private ICommand contactSelectedCommand;
        private ICommand refreshCommand;

        #endregion Fields
    }
}
