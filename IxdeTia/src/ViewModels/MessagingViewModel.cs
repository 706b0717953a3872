/*
 * Shows lists that contacts have shared with the user, grouped by sender, and turns each share
 * into one of the user's own lists or discards it. Shares are read from the local
 * ShareItemRepository into ShareItemViews. Importing, merging or deleting a share removes it from
 * the database and then from its group. When a share's name clashes with an existing list,
 * AddShareItemCommand parks it in SharedItemView for MergeListCommand or UpdateListNameCommand to
 * finish. Polling calls the API's share fetch at a fixed interval while PollForNewShareItems stays
 * true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Helpers;
using IxdeTia.Shared;
using IxdeTia.Data.Entities;
using System.Windows.Input;

namespace IxdeTia.ViewModels
{
    /// <summary>
    /// One group in ShareItemViews: the shares from a single sender. Key holds the sender's full
    /// name and GroupName the header text built by GetGroupHeader.
    /// </summary>
    public class SharedItemWithContact : ExpandableCollection<SharedItemViewWithContact>
    {
    }

    public class MessagingViewModel : BaseViewModel
    {
        #region Commands

        ICommand deleteShareItemCommand;
        /// <summary>
        /// Deletes a share after confirmation; nothing happens when no stored share has the view's
        /// ApiId. The sender is found by comparing contact UserId with the share's FromId as a
        /// string, so the prompt can show their full name.
        /// </summary>
        public ICommand DeleteShareItemCommand => deleteShareItemCommand ?? (deleteShareItemCommand = new RelayCommand<SharedItemViewWithContact>(sharedItem =>
        {
            var item = App.Workunit.ShareItemRepository.First(it => it.ApiId == sharedItem.ApiId);
            if (item.IsNotNull())
            {
                var contactView = ContactView.FromEntity(App.Workunit.ContactRepository.First(c => c.UserId == item.FromId.ToString()));
                ShowConfirmation(string.Format(TextResources.MessageDeleteShareItem, item.Name, contactView.FullName), delete =>
                {
                    if (delete)
                    {
                        App.Workunit.ShareItemRepository.Delete(item);
                        RemoveShareItemFromGroup(sharedItem);
                    }
                });
            }
        }));

        ICommand mergeListCommand;
        /// <summary>
        /// Resolves a name clash by merging. SharedItemView, set by AddShareItemCommand, supplies
        /// the share's name, ApiId and problem ids.
        /// </summary>
        public ICommand MergeListCommand => mergeListCommand ?? (mergeListCommand = new RelayCommand(() =>
        {
            ShowConfirmation(string.Format(TextResources.MessageMergeLists, SharedItemView.Name), confirm =>
            {
                if (confirm)
                {
                    // Use the existing list and merge the items from the new list into that
                    var list = App.Workunit.MyListRepository.First(it => it.Name.ToLower() == SharedItemView.Name.ToLower() && it.State != State.Deleted && it.HoldsetupId == App.MyMoonboard.Holdsetup.ApiId);
                    var item = App.Workunit.ShareItemRepository.First(it => it.ApiId == SharedItemView.ApiId);

                    var listview = new MyListView { Id = list.Id, Name = list.Name, HoldsetupId = App.MyMoonboard.Holdsetup.ApiId };
                    // Each id in the share is looked up locally. Ids with no local problem are
                    // skipped, and a problem already counted in listview is not linked again.
                    SharedItemView.Items.ForEach(it =>
                    {
                        var problem = App.Workunit.ProblemRepository.FindBySql("select * from problem p where p.apiid = ?", it);
                        if (problem.IsNotNull() && listview.Count(p => p.ApiId == problem.ApiId) == 0)
                        {
                            if (problem.IsNotNull())
                            {
                                // A link row joins the list's Id to the problem's ApiId, the same
                                // key pair AddShareItem writes.
                                var myListtToProblem = new MyListToProblem { MyListId = list.Id, ProblemId = problem.ApiId };
                                App.Workunit.Context.Insert(myListtToProblem);
                            }
                        }
                    });

                    // The share is removed from the database before the screen, whose group
                    // reload must no longer find it, and the lists are then reloaded so the merged
                    // list shows its new count.
                    App.Workunit.ShareItemRepository.Delete(item.Id);
                    RemoveShareItemFromGroup(SharedItemView);
                    App.Locator.MyLists.RefreshMyListsFromDb();

                    ShowMessage($"The list `{SharedItemView.Name}` has been merged with your `{SharedItemView.Name}` list.");
                    ShowOptionPanel = false;
                }
            });
        }));

        ICommand updateListNameCommand;
        public ICommand UpdateListNameCommand => updateListNameCommand ?? (updateListNameCommand = new RelayCommand(() =>
        {
            // The name in SharedItemView is checked against the bounds 1 and 25, the same numbers
            // that fill the error message. Because of `?.` with `== true`, a null SharedItemView
            // takes the error branch.
            if (SharedItemView?.Name.IsBetweenMinAndMaxLength(1, 25) == true)
            {
                if (SharedItemView.IsNotNull())
                {
                    var item = App.Workunit.ShareItemRepository.First(it => it.ApiId == SharedItemView.ApiId);
                    // The prompt pairs the stored share's name with the name now held in
                    // SharedItemView.
                    ShowConfirmation(string.Format(TextResources.MessageChangeListName, item.Name, SharedItemView.Name), confirm =>
                    {
                        if (confirm && item.IsNotNull())
                        {
                            // The new name is checked again for a clash, ignoring case, among
                            // non-deleted lists of the current hold setup. Only a free name is
                            // copied onto the share and imported through AddShareItem; after that
                            // the panel closes and SharedItemView is cleared.
                            var exists = App.Workunit.MyListRepository.Count(it => it.Name.ToLower() == SharedItemView.Name.ToLower() && it.State != State.Deleted && it.HoldsetupId == App.MyMoonboard.Holdsetup.ApiId);
                            if (exists == 0)
                            {
                                item.Name = SharedItemView.Name;
                                AddShareItem(item, SharedItemView);
                                ShowOptionPanel = false;
                                SharedItemView = null;
                            }
                            else
                            {
                                ShowMessage($"You already have a list called {SharedItemView.Name}");
                            }
                        }
                    });
                }
            }
            else
            {
                ShowMessage(string.Format(TextResources.MessageListNameInvalid, 1, 25));
            }
        }));

        ICommand addShareItemCommand;
        /// <summary>
        /// Imports a share directly, or defers it when the user already has a list with the same
        /// name.
        /// </summary>
        public ICommand AddShareItemCommand => addShareItemCommand ?? (addShareItemCommand = new RelayCommand<SharedItemViewWithContact>(sharedItem =>
        {
            var item = App.Workunit.ShareItemRepository.First(it => it.ApiId == sharedItem.ApiId);
            if (item.IsNotNull())
            {
                // The raw query compares the name in lower case and treats a null state as 0, so
                // such lists still count. It limits the search to the current hold setup and board
                // configuration.
                var list = App.Workunit.MyListRepository.GetWithRawSql("select * from mylist where lower(name) = ? and ifnull(state, 0) != ? and HoldsetupId = ? and configurationid = ?", item.Name.ToLower(), State.Deleted, App.MyMoonboard.Holdsetup.ApiId, App.MyMoonboard.MoonBoardConfigurationId).FirstOrDefault();
                if (list.IsNotNull())
                {
                    SharedItemView = sharedItem; // Store it here, when you merge it we need to delet it.

                    // The share stays in the database and on screen until MergeListCommand or
                    // UpdateListNameCommand acts on SharedItemView.
                    ShowOptionPanel = true;
                }
                else
                {
                    AddShareItem(item, sharedItem);
                }
            }
        }));

        ICommand refreshCommand;
        /// <summary>
        /// Passes true so the refresh indicator shows while fetching. ConfigureAwait(false) lets
        /// the continuation run off the calling thread.
        /// </summary>
        public ICommand RefreshCommand => refreshCommand ?? (refreshCommand = new RelayCommand(async () => await RefreshShareItemsAsync(true).ConfigureAwait(false)));

        #endregion

        /// <summary>
        /// Imports a share as a new list, links every problem that exists locally, and then removes
        /// the share from the database and the screen.
        /// </summary>
        void AddShareItem(ShareItem item, SharedItemViewWithContact sharedItem)
        {
            // The list is inserted before any link rows, which refer to list.Id.
            var list = EntityHelper.ShareItemToMyList(item);
            App.Workunit.MyListRepository.Insert(list);

            // Items is a comma-separated string of problem ApiIds. For example, "12,34" gives two
            // lookups, and an id with no local problem is skipped without error.
            item.Items.Split(',').ForEach(it =>
            {                                        
                var problem = App.Workunit.ProblemRepository.FindBySql("select * from problem where apiid = ? limit 1", it.ToInt32());
                if (problem.IsNotNull())
                {
                    var myListtToProblem = new MyListToProblem { MyListId = list.Id, ProblemId = problem.ApiId };
                    App.Workunit.Context.Insert(myListtToProblem);
                }
            });

            ShowMessage($"The list `{item.Name}` has been added to your lists.");

            App.Workunit.ShareItemRepository.Delete(item);

            RemoveShareItemFromGroup(sharedItem);
            App.Locator.MyLists.RefreshMyListsFromDb();
        }

        bool noSharedItems;
        /// <summary>
        /// Raises a change only when the value differs. It is set whenever groups are rebuilt or a
        /// share is removed, and is true when no group is left.
        /// </summary>
        public bool NoSharedItems
        {
            get { return noSharedItems; }
            set
            {
                if (noSharedItems != value)
                {
                    noSharedItems = value;
                    RaisePropertyChanged(nameof(NoSharedItems));
                }
            }
        }

        SharedItemViewWithContact sharedItemView;
        /// <summary>
        /// Holds the share waiting for a merge-or-rename decision. AddShareItemCommand sets it on a
        /// name clash, and a successful rename clears it.
        /// </summary>
        public SharedItemViewWithContact SharedItemView
        {
            get { return sharedItemView; }
            set
            {
                if (sharedItemView != value)
                {
                    sharedItemView = value;
                    RaisePropertyChanged(nameof(SharedItemView));
                }
            }
        }

        /// <summary>
        /// Read by PollForShareItemsAsync before each fetch and before each wait; setting it to
        /// false ends the loop at its next check.
        /// </summary>
        public bool PollForNewShareItems { get; set; }
        ObservableCollection<SharedItemWithContact> shareItemViews;
        /// <summary>
        /// On first read the field gets an empty collection, and RefreshShareItemsFromDb then
        /// replaces it through the setter, so the getter returns the loaded groups. If loading
        /// fails, the empty collection stays.
        /// </summary>
        public ObservableCollection<SharedItemWithContact> ShareItemViews
        {
            get
            {
                if (shareItemViews.IsNull())
                {
                    shareItemViews = new ObservableCollection<SharedItemWithContact>();
                    RefreshShareItemsFromDb();
                }

                return shareItemViews;
            }
            set
            {
                shareItemViews = value;
                RaisePropertyChanged(nameof(ShareItemViews));
            }
        }

        /// <summary>
        /// Removes the share with the given ApiId from whichever group holds it. The inner loop
        /// breaks right after Remove, so the group is not changed while it is still being
        /// enumerated.
        /// </summary>
        void RemoveShareItemFromGroup(SharedItemViewWithContact shareItemView)
        {
            SharedItemWithContact myList = null;

            foreach (var item in ShareItemViews)
            {
                foreach (var value in item)
                {
                    if (value.ApiId == shareItemView.ApiId)
                    {
                        item.Remove(value);
                        myList = item;
                        break;
                    }
                }
            }

            // An emptied group is dropped in place. A group that still has shares triggers a full
            // reload because its header count was fixed at load time; for example, "K - 2 lists"
            // becomes "K - 1 list". If no share matched, neither branch runs.
            if (myList.IsNotNull() && myList.Count == 0)
                ShareItemViews.Remove(myList);
            else if (myList.IsNotNull())
                RefreshShareItemsFromDb();

            NoSharedItems = ShareItemViews.Count == 0;
            RaisePropertyChanged(nameof(ShareItemViews));
        }

        /// <summary>
        /// Rebuilds every group from the local share table. Each share becomes a view holding its
        /// sender's contact; views are ordered by sender last name, then newest first, before
        /// grouping by full name. GroupBy keeps that order both for the groups and for the shares
        /// inside them.
        /// </summary>
        public void RefreshShareItemsFromDb()
        {
            List<SharedItemWithContact> shareItems;
            // If building fails, the current groups stay unchanged, and stored shares with a null
            // FromId are deleted by ApiId instead.
            try
            {
                shareItems = new List<SharedItemWithContact>();

                App.Workunit.ShareItemRepository.Get<ShareItem>().Select(it =>
                    new SharedItemViewWithContact
                    {
                        ApiId = it.ApiId,
                        Name = it.Name,
                        Description = it.Description,
                        Items = it.Items.Split(',').Select(i => i.ToInt32()).ToList(),
                        OfType = it.ShareType,
                        Meta = it.Meta,
                        DateInserted = it.DateInserted.ToCurrentDateTimeIfNull(),
                        ContactView = ContactView.FromEntity(App.Workunit.ContactRepository.First(c => c.UserId == it.FromId.ToString()))
                    })
                  .OrderBy(o => o.ContactView.Lastname)
                  .ThenByDescending(o => o.DateInserted)
                  .GroupBy(g => g.ContactView.FullName)
                  .ForEach(grp =>
                {
                    // The group size feeds the header; for example, key "K" with 3 shares gives "K
                    // - 3 lists", and with 1 share gives "K - 1 list".
                    var count = grp.Count();
                    var temp = new SharedItemWithContact { Key = grp.Key, GroupName = GetGroupHeader(grp.Key, count) };

                    grp.ForEach(c =>
                    {
                        // Singular wording is used only for exactly one problem; any other count
                        // gets the plural form.
                        var noItems = c.Items.Count == 1 ? "There is 1 problem" : $"There are {c.Items.Count} problems";
                        c.MessageString = $"{c.ContactView.FullName} has shared the list {c.Name} with you. {noItems} in this list.";
                        temp.Add(c);
                    });

                    shareItems.Add(temp);
                });

                // The groups are swapped in only once all of them are built, and replacing the
                // collection through the setter raises one change for the whole list.
                ShareItemViews = new ObservableCollection<SharedItemWithContact>(shareItems);
                NoSharedItems = ShareItemViews.Count == 0;
            }
            catch (Exception)
            {
                // It's very rare that you would hit this
                App.Workunit.ShareItemRepository.Get<ShareItem>(i => i.FromId.IsNull()).ForEach(it => App.Workunit.ShareItemRepository.Delete(it.ApiId));
            }
        }

        string GetGroupHeader(string key, int count) => $"{key} - {count} {(count == 1 ? "list" : "lists")}";

        /// <summary>
        /// Loops while PollForNewShareItems is true: fetch, recheck the flag, then wait
        /// MessagesPollTime minutes. Clearing the flag during a fetch stops the loop without a
        /// further wait. A wait already started runs to its end before the loop checks again.
        /// </summary>
        public async Task PollForShareItemsAsync()
        {
            while (PollForNewShareItems)
            {
                await RefreshShareItemsAsync().ConfigureAwait(false);

                // check our property again, since it may have changed during update
                if (PollForNewShareItems)
                    await Task.Delay(TimeSpan.FromMinutes(AppSettings.MessagesPollTime));
            }
        }

        /// <summary>
        /// Calls the API only when connected. IsRefreshing is set from showProgress, so
        /// RefreshCommand shows the indicator and polling does not. Finally always resets the flag,
        /// even when the call throws, and the exception then reaches the caller.
        /// </summary>
        async Task RefreshShareItemsAsync(bool showProgress = false)
        {
            try
            {
                if (App.IsConnected)
                {
                    IsRefreshing = showProgress;
                    await App.Locator.API.CallGetShareItemsAsync(false);
                }
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        public MessagingViewModel(INavigationService navigationService) : base(navigationService)
        {
        }
    }
}
