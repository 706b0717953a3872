/*
 * Renders the rows of a custom Xamarin.Forms list on Android, with one branch for each kind of row
 * the list can show. GetCellCore reads the ViewType of the parent list and hands the Forms cell to
 * a matching Process method. Each Process method reuses the recycled Android view when it has the
 * right control type and otherwise inflates a layout. It keeps a view holder in the view's Tag so
 * child lookups happen once, then copies the cell's data into the child views. Problem and logbook
 * rows share static helpers that set the ascent text, the tick, benchmark and regrade icons, the
 * star images and the left margin. Add and delete buttons get their click handlers only when a
 * view is inflated; at click time each handler reads the row's current item from its parent
 * control and runs a command of the cached list.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using IxdeTia.Extensions;
using IxdeTia.UI;
using Xamarin.Forms.Platform.Android;
using IxdeTia.DataViews;
using Android.Text;
using Android.Text.Style;
using Android.Graphics;
using IxdeTia.Renderers;
using Android.Support.V4.Content;
using Square.Picasso;
using IxdeTia.Renderers.Controls;
using Android.Graphics.Drawables;
using IxdeTia.Shared;

[assembly: Xamarin.Forms.ExportCell(typeof(IxdeTia.UI.MoonBaseViewCell), typeof(IxdeTia.Renderers.MoonViewCellRenderer))]
namespace IxdeTia.Renderers
{
    /// <summary>
    /// Every branch casts the incoming cell from MoonBaseViewCell, the type registered with
    /// ExportCell above, to the cell class its view type expects. The instance holds one piece of
    /// state, the list field below, which the click handlers also read.
    /// </summary>
    public class MoonViewCellRenderer : ViewCellRenderer
    {
        /// <summary>
        /// Set from the first cell's Parent on the first GetCellCore call and never replaced
        /// afterwards. Its ViewType picks the branch for every later row, and the button handlers
        /// read it when they fire, so they run the AddCommand or DeleteCommand of this cached list.
        /// </summary>
        MoonListView moonListView;

        /// <summary>
        /// convertView is whatever view Android offers for recycling and may belong to another row
        /// type. Each Process method tests it with an "as" cast, so a view of the wrong control
        /// type gives null and a new layout is inflated instead of being rebound.
        /// </summary>
        protected override View GetCellCore(Xamarin.Forms.Cell item, View convertView, ViewGroup parent, Context context)
        {
            // A direct cast, so a cell that is not a MoonBaseViewCell throws InvalidCastException
            // here before any branch runs.
            var moonViewCell = (MoonBaseViewCell)item;
            var view = convertView;

            // Only the first cell decides the cached list; a cell whose Parent is not a
            // MoonListView fails on that cast.
            if (ObjectExtensions.IsNull(moonListView))
            {
                moonListView = (MoonListView)moonViewCell.Parent;
            }

            // The branch comes from the list's ViewType, not from the cell's own class. Some cases
            // cast directly and throw on a mismatch; the others use "as" and pass null on to the
            // Process method.
            MoonListView.ViewTypes viewType = moonListView.ViewType;

            switch (viewType)
            {
                case MoonListView.ViewTypes.ProblemView:
                    view = ProcessProblemViewCell(context, view, (MoonProblemViewCell)moonViewCell);
                    break;
                case MoonListView.ViewTypes.MyProblemView:
                    view = ProcessMyProblemViewCell(context, view, (MoonProblemViewCell)moonViewCell);
                    break;
                case MoonListView.ViewTypes.Bookmarked20View:
                    view = ProcessBookmarked20ViewCell(context, view, (MoonProblemViewCell)moonViewCell);
                    break;
                case MoonListView.ViewTypes.SetterView:
                    view = ProcessSetterViewCell(context, view, (MoonSetterViewCell)moonViewCell);
                    break;
                case MoonListView.ViewTypes.CommentView:
                    view = ProcessCommentViewCell(context, view, (MoonLogbookCommentViewCell)moonViewCell);
                    break;
                case MoonListView.ViewTypes.MoonBoardUserView:
                    UI.MoonBoardUserViewCell moonBoardUserViewCell = moonViewCell as UI.MoonBoardUserViewCell;
                    view = ProcessMoonBoardUserViewCell(context, view, moonBoardUserViewCell);
                    break;
                case MoonListView.ViewTypes.MoonBoardContactView:
                    UI.MoonBoardContactViewCell moonBoardContactViewCell = moonViewCell as UI.MoonBoardContactViewCell;
                    view = ProcessMoonBoardContactViewCell(context, view, moonBoardContactViewCell);
                    break;
                case MoonListView.ViewTypes.RankingView:
                    MoonRankingViewCell moonRankingViewCell = moonViewCell as MoonRankingViewCell;
                    view = ProcessRankingViewCell(context, view, moonRankingViewCell);
                    break;
                // Menu lists mix header cells and item cells. The "as" cast tells them apart: a
                // header gets the header layout, and any other cell is cast directly to a menu
                // item.
                case MoonListView.ViewTypes.Menu:

                    MoonMenuHeaderViewCell moonMenuHeaderViewCell = moonViewCell as MoonMenuHeaderViewCell;
                    if (ObjectExtensions.IsNull(moonMenuHeaderViewCell))
                    {
                        view = ProcessUIMenuItemViewCell(context, view, (MoonMenuItemViewCell)moonViewCell);
                    }
                    else
                    {
                        view = ProcessUIMenuHeaderViewCell(context, view, moonMenuHeaderViewCell);
                    }
                    break;
                case MoonListView.ViewTypes.LogbookSummaryView:

                    MoonLogbookHeaderViewCell logbookSummaryViewCell = moonViewCell as MoonLogbookHeaderViewCell;
                    view = ProcessLogbookSummaryViewCell(context, view, logbookSummaryViewCell);
                    break;
                case MoonListView.ViewTypes.LogbookEntryView:

                    MoonLogbookEntryViewCell logbookViewCell = moonViewCell as MoonLogbookEntryViewCell;
                    view = ProcessLogbookEntryViewCell(context, view, logbookViewCell);
                    break;
                case MoonListView.ViewTypes.LogbookDateView:

                    MoonLogbookDateViewCell logbookDateViewCell = moonViewCell as MoonLogbookDateViewCell;
                    view = ProcessLogbookDateViewCell(context, view, logbookDateViewCell);
                    break;
                case MoonListView.ViewTypes.HoldsetupView:

                    MoonHoldsetupViewCell holdsetupViewCell = moonViewCell as MoonHoldsetupViewCell;
                    view = ProcessHoldsetupViewCell(context, view, holdsetupViewCell);
                    break;
                case MoonListView.ViewTypes.MoonBoardDirectory:

                    MoonDirectoryItemViewCell directoryItemViewCell = moonViewCell as MoonDirectoryItemViewCell;
                    view = ProcessDirectoryItemViewCell(context, view, directoryItemViewCell);
                    break;
            }

            // A ViewType with no case here returns convertView unchanged, which can be null when
            // Android had nothing to recycle.
            return view;
        }

        /// <summary>
        /// Binds one directory entry: a remote image, a name and a city and country line.
        /// </summary>
        public View ProcessDirectoryItemViewCell(Context context, View view, MoonDirectoryItemViewCell directoryItemViewCell)
        {
            var cell = view as DirectoryItemViewCell;

            if (cell.IsNull())
            {
                // The context must be an Activity, because inflation goes through its
                // LayoutInflater. The layout's root element must be a DirectoryItemViewCell, or
                // the "as" cast yields null.
                var activity = context as Android.App.Activity;
                cell = activity.LayoutInflater.Inflate(Resource.Layout.tem_directory, null) as DirectoryItemViewCell;
            }

            // The holder in Tag survives recycling, so the three FindViewById calls run once per
            // inflated view and not once per bind.
            var viewHolder = (cell.Tag as DirectoryItemViewHolder);

            if (viewHolder.IsNull())
            {
                viewHolder = new DirectoryItemViewHolder()
                {
                    MoonBoardImage = cell.FindViewById<ImageView>(Resource.Id.moonBoardImage),
                    Name = cell.FindViewById<TextView>(Resource.Id.moonBoardName),
                    CityAndCountry = cell.FindViewById<TextView>(Resource.Id.cityAndCountry),
                };

                cell.Tag = viewHolder;
            }

            // The image address is AppSettings.MoonBoardDirectoryItemUrl with the entry's ImageUrl
            // appended directly, so the base must end where the relative path begins. MoonLogo
            // shows while loading and again on error. Fit with CenterCrop scales the image to fill
            // the ImageView's bounds. Picasso ties the request to the target ImageView, so a
            // recycled row takes the newer image.
            Picasso.With(context)
                   .Load($"{AppSettings.MoonBoardDirectoryItemUrl}{directoryItemViewCell.MoonBoardDirectoryItem.ImageUrl}")
                   .Placeholder(Resource.Drawable.MoonLogo)
                   .NoFade()
                   .Error(Resource.Drawable.MoonLogo)
                   .CenterCrop()
                   .Fit()
                   .Into(viewHolder.MoonBoardImage);

            viewHolder.Name.Text = directoryItemViewCell.MoonBoardDirectoryItem.Name;
            viewHolder.CityAndCountry.Text = directoryItemViewCell.MoonBoardDirectoryItem.CityAndCountry;

            return cell;
        }
        /// <summary>
        /// Static; it binds an already inflated HoldViewCell from a LocationView and doesn't
        /// inflate anything itself.
        /// </summary>
        public static View ProcessHoldViewCell(HoldViewCell cell, LocationView location)
        {
            var viewHolder = (cell.Tag as HoldViewHolder);

            if (viewHolder.IsNull())
            {
                viewHolder = new HoldViewHolder()
                {
                    HoldImage = cell.FindViewById<ImageView>(Resource.Id.holdImage),
                    RotatedHoldImage = cell.FindViewById<ImageView>(Resource.Id.rotatedHoldImage),
                    HoldNumber = cell.FindViewById<TextView>(Resource.Id.holdNumber),
                    Position = cell.FindViewById<TextView>(Resource.Id.position),
                    RotateHold = cell.FindViewById<TextView>(Resource.Id.rotateHold),
                };

                cell.Tag = viewHolder;
            }

            // The drawable ID is found by reflection on the generated Resource.Drawable class.
            // Hold number 12 looks up the field "h12", so a drawable named h plus the hold number
            // must exist for every hold that is shown.
            var proplabel = $"h{location.HoldNumber}";
            var idField = typeof(Resource.Drawable).GetField(proplabel);
            var idValue = (int)idField.GetValue(null);

            viewHolder.HoldImage.SetImageResource(idValue);
            // The same drawable is set on two image views, and the second one is turned by
            // location.Rotation, which View.Rotation takes in degrees.
            viewHolder.RotatedHoldImage.Rotation = location.Rotation;
            viewHolder.RotatedHoldImage.SetImageResource(idValue);
            viewHolder.HoldNumber.Text = "Hold number " + location.HoldNumber;
            viewHolder.Position.Text = "Position on MoonBoard " + location.Description;
            // Direction is inserted as it stands after "Rotate hold".
            viewHolder.RotateHold.Text = string.Format("Rotate hold {0}", location.Direction);

            return cell;
        }

        /// <summary>
        /// Uses no view holder; the description TextView is looked up again on every bind.
        /// </summary>
        private View ProcessHoldsetupViewCell(Context context, View view, MoonHoldsetupViewCell moonViewCell)
        {
            var cell = view as HoldsetupViewCell;

            if (cell.IsNull())
            {
                var activity = context as Android.App.Activity;
                cell = activity.LayoutInflater.Inflate(Resource.Layout.tem_holdsetup, null) as HoldsetupViewCell;
            }

            var cellDescription = cell.FindViewById<TextView>(Resource.Id.description);
            cellDescription.Text = moonViewCell.Holdsetup.Description;
            return cell;
        }

        /// <summary>
        /// Header rows set only their text. The holder type keeps a header's Tag apart from an
        /// item's Tag.
        /// </summary>
        private static View ProcessUIMenuHeaderViewCell(Context context, View view, MoonMenuHeaderViewCell moonViewCell)
        {
            var cell = view as MenuHeaderViewCell;
            if (cell.IsNull())
            {
                var activity = context as Android.App.Activity;
                cell = activity.LayoutInflater.Inflate(Resource.Layout.tem_menuHeader, null) as MenuHeaderViewCell;
            }

            var viewHolder = (cell.Tag as MenuHeaderViewHolder);
            if (viewHolder.IsNull())
            {
                viewHolder = new MenuHeaderViewHolder
                {
                    Text = cell.FindViewById<TextView>(Resource.Id.text),
                };

                cell.Tag = viewHolder;
            }

            // Set on every bind, because a recycled header view still shows the previous header's
            // text.
            viewHolder.Text.Text = moonViewCell.Text;

            return cell;
        }

        /// <summary>
        /// Menu item rows show text and, when the menu item names an icon, a drawable resolved by
        /// name.
        /// </summary>
        private View ProcessUIMenuItemViewCell(Context context, View view, MoonMenuItemViewCell moonViewCell)
        {
            var cell = view as MenuItemViewCell;
            if (cell.IsNull())
            {
                var activity = context as Android.App.Activity;
                cell = activity.LayoutInflater.Inflate(Resource.Layout.tem_menu, null) as MenuItemViewCell;
            }

            var viewHolder = (cell.Tag as MenuItemViewHolder);
            if (viewHolder.IsNull())
            {
                viewHolder = new MenuItemViewHolder
                {
                    Text = cell.FindViewById<TextView>(Resource.Id.text),
                    Icon = cell.FindViewById<ImageView>(Resource.Id.icon),
                };

                cell.Tag = viewHolder;
            }

            viewHolder.Text.Text = moonViewCell.MenuItem.Text;
            if (moonViewCell.MenuItem.Icon.IsNotNull())
            {
                viewHolder.Icon.Visibility = ViewStates.Visible;
                // The icon path is reduced to a bare resource name, so "images/settings.png"
                // becomes "settings", which must match a field of Resource.Drawable.
                var iconFilename = System.IO.Path.GetFileNameWithoutExtension(moonViewCell.MenuItem.Icon);
                var idField = typeof(Resource.Drawable).GetField(iconFilename);
                // The reflected field's value is the resource ID. A name with no matching drawable
                // field makes this cast throw.
                var idValue = (int)idField?.GetValue(null);
                viewHolder.Icon.SetImageResource(idValue);
            }
            else
            {
                // Gone removes the icon's space, and the else branch is needed because a recycled
                // row may still show the icon of an earlier item.
                viewHolder.Icon.Visibility = ViewStates.Gone;
            }

            return cell;
        }

        /// <summary>
        /// Date separator rows reuse LogbookSummaryViewHolder but fill only its DateClimbed view.
        /// </summary>
        public View ProcessLogbookDateViewCell(Context context, View view, MoonLogbookDateViewCell moonViewCell)
        {
            var cell = view as LogbookDateViewCell;
            if (cell.IsNull())
            {
                var activity = context as Android.App.Activity;
                cell = activity.LayoutInflater.Inflate(Resource.Layout.tem_logbookDate, null) as LogbookDateViewCell;
            }

            var viewHolder = (cell.Tag as LogbookSummaryViewHolder);
            if (viewHolder.IsNull())
            {
                viewHolder = new LogbookSummaryViewHolder()
                {
                    DateClimbed = cell.FindViewById<TextView>(Resource.Id.dateClimbed),
                };

                cell.Tag = viewHolder;
            }

            // The text is DateClimbedAsString as given; no formatting is done here.
            viewHolder.DateClimbed.Text = moonViewCell.LogbookSummary.DateClimbedAsString;

            return cell;
        }

        /// <summary>
        /// Binds a contact row, wiring its add and delete buttons on inflation and choosing which
        /// button layouts and which denied label to show from the contact's status.
        /// </summary>
        private View ProcessMoonBoardContactViewCell(Context context, View view, UI.MoonBoardContactViewCell moonViewCell)
        {
            var cell = view as Controls.MoonBoardContactViewCell;
            if (cell.IsNull())
            {
                var activity = context as Android.App.Activity;
                cell = activity.LayoutInflater.Inflate(Resource.Layout.tem_moonBoardContact, null) as Controls.MoonBoardContactViewCell;

                // The add button is wired only for Approved, Deletion and Pending (incoming
                // request) contacts, and the delete button only for Approved and Pending ones. A
                // recycled view keeps the handlers from the contact it was first inflated for.
                if (moonViewCell.MoonBoardContact.Status == ContactStatus.Approved ||
                    moonViewCell.MoonBoardContact.Status == ContactStatus.Deletion ||
                    moonViewCell.MoonBoardContact.Status == ContactStatus.Pending)
                {
                    using (var button = cell.FindViewById<ImageButton>(Resource.Id.addButton))
                    {
                        if (button.IsNotNull())
                        {
                            button.Click += (object sender, EventArgs e) =>
                            {
                                // The contact is read from the parent control when the click
                                // happens, not captured when the handler is attached. A recycled
                                // row therefore acts on whatever contact the bind below last
                                // stored.
                                var contactViewCell = (sender as ImageButton).GetParent<Controls.MoonBoardContactViewCell>();
                                moonListView.AddCommand.Execute(contactViewCell.MoonBoardContact);
                            };
                        }
                    }
                }

                if (moonViewCell.MoonBoardContact.Status == ContactStatus.Approved ||
                    moonViewCell.MoonBoardContact.Status == ContactStatus.Pending)
                {
                    using (var button = cell.FindViewById<ImageButton>(Resource.Id.deleteButton))
                    {
                        if (button.IsNotNull())
                        {
                            button.Click += (object sender, EventArgs e) =>
                            {
                                var contactViewCell = (sender as ImageButton).GetParent<Controls.MoonBoardContactViewCell>();
                                // The same lookup as the add handler, but the contact goes to the
                                // list's DeleteCommand.
                                moonListView.DeleteCommand.Execute(contactViewCell.MoonBoardContact);
                            };
                        }
                    }
                }
            }

            using (var approvalLayer = cell.FindViewById<LinearLayout>(Resource.Id.approvalLayout))
            {
                using (var pendingDeleteLayout = cell.FindViewById<LinearLayout>(Resource.Id.pendingDeleteLayout))
                {
                    // Both layouts show and the denied label is hidden unless RequestSent (the
                    // user's own request, which only the other user can approve), Deletion or
                    // Denied changes that, so a view that showed another contact is set again.
                    approvalLayer.Visibility = pendingDeleteLayout.Visibility = ViewStates.Visible;
                    cell.FindViewById<TextView>(Resource.Id.denied).Visibility = ViewStates.Gone;
                    // Resulting layouts: RequestSent hides the approval layout and keeps the
                    // pending and delete layout; Deletion hides only the pending and delete
                    // layout; Denied hides both and shows the denied label. Approved and Pending
                    // keep both layouts as reset above.
                    if (moonViewCell.MoonBoardContact.Status == ContactStatus.RequestSent)
                    {
                        approvalLayer.Visibility = ViewStates.Gone;
                        pendingDeleteLayout.Visibility = ViewStates.Visible;
                    }

                    if (moonViewCell.MoonBoardContact.Status == ContactStatus.Deletion)
                    {
                        pendingDeleteLayout.Visibility = ViewStates.Gone;
                    }

                    if (moonViewCell.MoonBoardContact.Status == ContactStatus.Denied)
                    {
                        cell.FindViewById<TextView>(Resource.Id.denied).Visibility = ViewStates.Visible;
                        pendingDeleteLayout.Visibility = ViewStates.Gone;
                        approvalLayer.Visibility = ViewStates.Gone;
                    }
                }
            }

            // Has to be set on every bind, because the button handlers read this property to find
            // the contact to pass to a command.
            cell.MoonBoardContact = moonViewCell.MoonBoardContact;
            // First and last names are joined by one space and upper-cased, so "ab" and "cd" show
            // as "AB CD". A null part becomes an empty string in the concatenation.
            cell.FindViewById<TextView>(Resource.Id.name).Text = (moonViewCell.MoonBoardContact.Firstname + " " + moonViewCell.MoonBoardContact.Lastname).ToUpper();
            cell.FindViewById<TextView>(Resource.Id.nickname).Text = moonViewCell.MoonBoardContact.Nickname;
            return cell;
        }

        /// <summary>
        /// Logbook header rows show the date and a count of problems logged, with a summary image.
        /// </summary>
        public View ProcessLogbookSummaryViewCell(Context context, View view, MoonLogbookHeaderViewCell moonViewCell)
        {
            var cell = view as LogbookViewHeaderCell;
            if (cell.IsNull())
            {
                var activity = context as Android.App.Activity;
                cell = activity.LayoutInflater.Inflate(Resource.Layout.tem_logbookHeader, null) as LogbookViewHeaderCell;
            }

            var viewHolder = (cell.Tag as LogbookSummaryViewHolder);
            if (viewHolder.IsNull())
            {
                viewHolder = new LogbookSummaryViewHolder()
                {
                    DateClimbed = cell.FindViewById<TextView>(Resource.Id.dateClimbed),
                    Total = cell.FindViewById<TextView>(Resource.Id.total),
                    Summary = cell.FindViewById<ImageView>(Resource.Id.summary),
                };

                // The visibility and the 10-pixel left padding are set only when a holder is
                // created. A recycled header keeps them because they never change between binds.
                viewHolder.Summary.Visibility = ViewStates.Visible;
                viewHolder.Total.SetPadding(10, 0, 0, 0);
                viewHolder.DateClimbed.SetPadding(10, 0, 0, 0);

                cell.Tag = viewHolder;
            }

            viewHolder.DateClimbed.Text = moonViewCell.Logbook.DateClimbedAsString;
            // The word is plural unless the total is exactly 1: Total 0 gives "0 problems", 1
            // gives "1 problem" and 3 gives "3 problems".
            var problemLabel = moonViewCell.Logbook.Total > 1 || moonViewCell.Logbook.Total == 0 ? "problems" : "problem";
            viewHolder.Total.Text = $"{moonViewCell.Logbook.Total} {problemLabel}";

            return cell;
        }

        /// <summary>
        /// Binds one logbook entry, drawing on both the problem's data and the user's own log of
        /// it.
        /// </summary>
        public View ProcessLogbookEntryViewCell(Context context, View view, MoonLogbookEntryViewCell moonViewCell)
        {
            var cell = view as LogbookViewCell;
            if (cell.IsNull())
            {
                var activity = context as Android.App.Activity;
                cell = activity.LayoutInflater.Inflate(Resource.Layout.tem_logbook, null) as LogbookViewCell;
            }

            var viewHolder = (cell.Tag as LogbookEntryViewHolder);
            if (viewHolder.IsNull())
            {
                viewHolder = new LogbookEntryViewHolder
                {
                    Name = cell.FindViewById<TextView>(Resource.Id.name),
                    Setby = cell.FindViewById<TextView>(Resource.Id.setby),
                    Grade = cell.FindViewById<TextView>(Resource.Id.grade),
                    Method = cell.FindViewById<TextView>(Resource.Id.method),
                    Comment = cell.FindViewById<TextView>(Resource.Id.comment),
                    RatingLayout = cell.FindViewById<LinearLayout>(Resource.Id.ratingLayout),
                    Configuration = cell.FindViewById<TextView>(Resource.Id.configuration),
                    MyRating = cell.FindViewById<TextView>(Resource.Id.myRating),
                };

                cell.Tag = viewHolder;
            }

            var logbookEntry = moonViewCell.LogbookEntry;
            var problem = logbookEntry.Problem;

            // The entry's tries and attempts replace the problem's, and passing the entry lets
            // ApplyAscent show a separate "YOU" line when the entry belongs to someone else and
            // the current user has also repeated the problem.
            ApplyAscent(cell, problem, logbookEntry.NumberOfTries, logbookEntry.Attempts, viewHolder, logbookEntry);
            ApplyBenchmark(cell, problem.IsBenchmark, viewHolder);

            viewHolder.Name.Text = problem.Name;

            var logbookEntryGrade = string.Empty;
            // The user's grade is added only when the problem isn't a first ascent and its
            // NumberOfTries is not exactly "Project".
            if (!logbookEntry.Problem.FirstAscender && logbookEntry.Problem.NumberOfTries != "Project")
            {
                // For example, problem grade "6B+" with entry grade "6C" logged by the user ends
                // as "6B+. You graded this problem 6C.", and an empty entry grade adds nothing.
                logbookEntryGrade = logbookEntry.Grade.IsEmpty() ? string.Empty : $". {(logbookEntry.IsOthers ? "They" : "You")} graded this problem {logbookEntry.Grade}.";
            }

            viewHolder.Grade.Text = problem.Grade + logbookEntryGrade;
            viewHolder.Setby.Text = problem.Setby;
            viewHolder.Method.Text = problem.Method;

            // The problem's own rating fills the first star row. The entry's rating fills the
            // second row only when it is above zero.
            ApplyStarRating(cell, problem.UserRating, false, viewHolder);

            if (logbookEntry.Rating > 0)
            {
                viewHolder.RatingLayout.Visibility = ViewStates.Visible;
                ApplyStarRating(cell, logbookEntry.Rating, true, viewHolder);
                viewHolder.MyRating.Text = $"{(logbookEntry.IsOthers ? "They" : "You")} rated this problem";
            }
            else
            {
                // Invisible, unlike Gone, keeps the rating row's space, so entries with and
                // without a rating take the same height there.
                viewHolder.RatingLayout.Visibility = ViewStates.Invisible;
            }

            if (logbookEntry.Comment.IsNotEmpty())
            {
                viewHolder.Comment.Visibility = ViewStates.Visible;
                viewHolder.Comment.Text = logbookEntry.Comment;
            }
            else
            {
                // The text is cleared as well as hidden so a recycled view carries no earlier
                // comment.
                viewHolder.Comment.Text = string.Empty;
                viewHolder.Comment.Visibility = ViewStates.Gone;
            }

            if (problem.MoonBoardConfiguration.IsNotEmpty())
            {
                viewHolder.Configuration.Text = problem.MoonBoardConfiguration;
                viewHolder.Configuration.Visibility = ViewStates.Visible;
            }
            else
            {
                viewHolder.Configuration.Text = string.Empty;
                viewHolder.Configuration.Visibility = ViewStates.Gone;
            }
            return cell;
        }

        /// <summary>
        /// Static variant that binds a LogbookViewCell from its own LogbookEntry property and
        /// returns nothing. It passes the problem's Attempts rather than the entry's. It also adds
        /// the user's grade without the first-ascent and "Project" checks that
        /// ProcessLogbookEntryViewCell applies.
        /// </summary>
        public static void ProcessLogbookViewCell(LogbookViewCell cell)
        {
            var viewHolder = (cell.Tag as LogbookEntryViewHolder);
            if (viewHolder.IsNull())
            {
                viewHolder = new LogbookEntryViewHolder
                {
                    Name = cell.FindViewById<TextView>(Resource.Id.name),
                    Setby = cell.FindViewById<TextView>(Resource.Id.setby),
                    Grade = cell.FindViewById<TextView>(Resource.Id.grade),
                    Method = cell.FindViewById<TextView>(Resource.Id.method),
                    Comment = cell.FindViewById<TextView>(Resource.Id.comment),
                    RatingLayout = cell.FindViewById<LinearLayout>(Resource.Id.ratingLayout),
                    Configuration = cell.FindViewById<TextView>(Resource.Id.configuration),
                    MyRating = cell.FindViewById<TextView>(Resource.Id.myRating),
                };

                cell.Tag = viewHolder;
            }

            // The caller must have set cell.LogbookEntry before this call, since it is the only
            // data source here.
            var logbookEntry = cell.LogbookEntry;
            var problem = logbookEntry.Problem;

            ApplyAscent(cell, problem, logbookEntry.NumberOfTries, problem.Attempts, viewHolder, logbookEntry);
            ApplyBenchmark(cell, problem.IsBenchmark, viewHolder);

            viewHolder.Name.Text = problem.Name;

            var logbookEntryGrade = logbookEntry.Grade.IsEmpty() ? string.Empty : $". {(logbookEntry.IsOthers ? "They" : "You")} graded this problem {logbookEntry.Grade}.";
            viewHolder.Grade.Text = problem.Grade + logbookEntryGrade;
            viewHolder.Setby.Text = problem.Setby;
            viewHolder.Method.Text = problem.Method;

            ApplyStarRating(cell, problem.UserRating, false, viewHolder);      //MoonBoard rating
            if (logbookEntry.Rating > 0)
            {
                viewHolder.RatingLayout.Visibility = ViewStates.Visible;
                viewHolder.MyRating.Text = (logbookEntry.IsOthers ? "They" : "You") + " rated this problem";
                ApplyStarRating(cell, logbookEntry.Rating, true, viewHolder);      //User rating
            }
            else
            {
                viewHolder.RatingLayout.Visibility = ViewStates.Invisible;
            }

            //Problem comment
            if (logbookEntry.Comment.IsNotEmpty())
            {
                viewHolder.Comment.Visibility = ViewStates.Visible;
                viewHolder.Comment.Text = logbookEntry.Comment;
            }
            else
            {
                viewHolder.Comment.Text = string.Empty;
                viewHolder.Comment.Visibility = ViewStates.Gone;
            }

            if (problem.MoonBoardConfiguration.IsNotEmpty())
            {
                viewHolder.Configuration.Text = problem.MoonBoardConfiguration;
                viewHolder.Configuration.Visibility = ViewStates.Visible;
            }
            else
            {
                viewHolder.Configuration.Text = string.Empty;
                viewHolder.Configuration.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Uses the same layout and control type as plain problem rows and binds them the same way,
        /// but never wires or shows the add button.
        /// </summary>
        private View ProcessBookmarked20ViewCell(Context context, View view, MoonProblemViewCell moonViewCell)
        {
            var cell = view as ProblemViewCell;
            if (cell.IsNull())
            {
                var activity = context as Android.App.Activity;
                cell = activity.LayoutInflater.Inflate(Resource.Layout.tem_problem, null) as ProblemViewCell;
            }

            // Stored on the control so that anything reading the row's problem later finds the
            // current one.
            cell.Problem = moonViewCell.Problem;
            return ProcessProblemViewDetails(moonViewCell.Problem, cell);
        }

        /// <summary>
        /// Problem rows can carry an add button, whose visibility and click handler are set only
        /// when the view is inflated and the cell allows adding. A recycled view keeps whatever the
        /// first cell it was inflated for decided.
        /// </summary>
        private View ProcessProblemViewCell(Context context, View view, MoonProblemViewCell moonViewCell)
        {
            var cell = view as ProblemViewCell;
            if (cell.IsNull())
            {
                var activity = context as Android.App.Activity;
                cell = activity.LayoutInflater.Inflate(Resource.Layout.tem_problem, null) as ProblemViewCell;

                if (moonViewCell.CanAddToList)
                {
                    using (var addGroup = cell.FindViewById<LinearLayout>(Resource.Id.addGroup))
                    {
                        addGroup.Visibility = ViewStates.Visible;
                        using (var button = addGroup.FindViewById<ImageButton>(Resource.Id.addButton))
                        {
                            button.Click += (object sender, EventArgs e) =>
                            {
                                // The problem is read from the parent ProblemViewCell at click
                                // time, and the bind below updates it on every reuse.
                                var problemViewCell = (sender as ImageButton).GetParent<ProblemViewCell>();
                                moonListView.AddCommand.Execute(problemViewCell.Problem);
                            };

                            // The button's background is the circle drawable tinted with the app's
                            // orange color.
                            using (var gradientDrawable = ContextCompat.GetDrawable(context, Resource.Drawable.circle) as GradientDrawable)
                            {
                                gradientDrawable.SetColor(AppSettings.MoonOrangeColor.ToAndroid());
                                button.Background = gradientDrawable;
                            }
                        }
                    }
                }
            }

            // Must be set before any click, since the add handler reads this property.
            cell.Problem = moonViewCell.Problem;
            return ProcessProblemViewDetails(moonViewCell.Problem, cell);
        }

        /// <summary>
        /// A simpler problem row with its own layout and its own IDs (myAddGroup, myAddButton),
        /// binding only name, grade and method.
        /// </summary>
        private View ProcessMyProblemViewCell(Context context, View view, MoonProblemViewCell moonViewCell)
        {
            var cell = view as MyProblemViewCell;
            if (cell.IsNull())
            {
                var activity = context as Android.App.Activity;
                cell = activity.LayoutInflater.Inflate(Resource.Layout.tem_myproblem, null) as MyProblemViewCell;

                if (moonViewCell.CanAddToList)
                {
                    using (var addGroup = cell.FindViewById<LinearLayout>(Resource.Id.myAddGroup))
                    {
                        addGroup.Visibility = ViewStates.Visible;
                        using (var button = cell.FindViewById<ImageButton>(Resource.Id.myAddButton))
                        {
                            button.Click += (object sender, EventArgs e) =>
                            {
                                var problemViewCell = (sender as ImageButton).GetParent<MyProblemViewCell>();
                                moonListView.AddCommand.Execute(problemViewCell.Problem);
                            };
                        }
                    }
                }
            }

            var problem = moonViewCell.Problem;
            cell.Problem = problem;

            // This holder fills only three views, and none of the ascent, star or benchmark
            // helpers run for this row type.
            var viewHolder = (cell.Tag as ProblemViewHolder);
            if (viewHolder.IsNull())
            {
                viewHolder = new ProblemViewHolder()
                {
                    Name = cell.FindViewById<TextView>(Resource.Id.name),
                    Grade = cell.FindViewById<TextView>(Resource.Id.grade),
                    Method = cell.FindViewById<TextView>(Resource.Id.method),
                };

                cell.Tag = viewHolder;
            }

            if (problem.IsNotNull())
            {
                viewHolder.Name.Text = problem.Name;

                // An empty method is hidden rather than left blank, so the row closes up. It is
                // set both ways because views are recycled.
                if (problem.Method.IsNotEmpty())
                {
                    viewHolder.Method.Text = problem.Method;
                    viewHolder.Method.Visibility = ViewStates.Visible;
                }
                else
                {
                    viewHolder.Method.Visibility = ViewStates.Gone;
                }

                viewHolder.Grade.Text = problem.Grade;
            }

            return cell;
        }

        /// <summary>
        /// Static, so other code can fill a ProblemViewCell directly. With a null problem it only
        /// makes sure the holder exists and leaves the old text in place.
        /// </summary>
        public static View ProcessProblemViewDetails(ProblemView view, ProblemViewCell cell)
        {
            var viewHolder = (cell.Tag as ProblemViewHolder);
            if (viewHolder.IsNull())
            {
                viewHolder = new ProblemViewHolder
                {
                    Name = cell.FindViewById<TextView>(Resource.Id.name),
                    Setby = cell.FindViewById<TextView>(Resource.Id.setby),
                    Grade = cell.FindViewById<TextView>(Resource.Id.grade),
                    Repeats = cell.FindViewById<TextView>(Resource.Id.repeats),
                    Method = cell.FindViewById<TextView>(Resource.Id.method),
                };

                cell.Tag = viewHolder;
            }

            if (view.IsNotNull())
            {
                viewHolder.Name.Text = view.Name;
                viewHolder.Setby.Text = view.Setby;
                // Repeats passes through RepeatsToDisplayText rather than being shown as a raw
                // number.
                viewHolder.Repeats.Text = AppSettings.RepeatsToDisplayText(view.Repeats);
                viewHolder.Method.Text = view.Method;
                viewHolder.Grade.Text = view.Grade;

                // The color is set in both branches, because a recycled row from a new problem
                // would otherwise stay orange.
                if (view.IsNew)
                {
                    viewHolder.Name.SetTextColor(AppSettings.MoonOrangeColor.ToAndroid());
                }
                else
                {
                    viewHolder.Name.SetTextColor(Color.Black);
                }

                // The order matters for the shared holder: ApplyAscent fills ProblemWrap and the
                // ascent views when they are missing, and ApplyBenchmark and ApplyRegrading then
                // find ProblemWrap set and only look up their own images.
                ApplyStarRating(cell, view.UserRating, false, viewHolder);      //MoonBoard rating
                ApplyAscent(cell, view, viewHolder);
                ApplyBenchmark(cell, view.IsBenchmark, viewHolder);
                ApplyRegrading(cell, view, viewHolder);
            }
            return cell;
        }

        /// <summary>
        /// Setter rows show a setter's name and problem count next to an orange circle image.
        /// </summary>
        private View ProcessSetterViewCell(Context context, View view, MoonSetterViewCell moonViewCell)
        {
            var cell = view as SetterViewCell;
            if (cell.IsNull())
            {
                var activity = context as Android.App.Activity;
                cell = activity.LayoutInflater.Inflate(Resource.Layout.tem_setter, null) as SetterViewCell;

                // The orange circle is set as the image background once, at inflation, since it is
                // the same for every setter.
                using (var gradientDrawable = ContextCompat.GetDrawable(context, Resource.Drawable.circle) as GradientDrawable)
                {
                    gradientDrawable.SetColor(AppSettings.MoonOrangeColor.ToAndroid());
                    using (var image = cell.FindViewById<ImageView>(Resource.Id.image))
                    {
                        image.Background = gradientDrawable;
                    }
                }
            }

            var viewHolder = (cell.Tag as SetterViewHolder);
            if (viewHolder.IsNull())
            {
                viewHolder = new SetterViewHolder()
                {
                    Name = cell.FindViewById<TextView>(Resource.Id.name),
                    Count = cell.FindViewById<TextView>(Resource.Id.count),
                };

                cell.Tag = viewHolder;
            }

            // With no Setter the previous text stays in the recycled views.
            if (moonViewCell.Setter.IsNotNull())
            {
                viewHolder.Name.Text = moonViewCell.Setter.SetBy;
                viewHolder.Count.Text = AppSettings.CountToDisplayText(moonViewCell.Setter.ProblemCount);
            }

            return cell;
        }

        /// <summary>
        /// Ranking rows show nickname, score, total and a position badge with a superscript suffix
        /// and a color set by rank.
        /// </summary>
        private View ProcessRankingViewCell(Context context, View view, MoonRankingViewCell moonViewCell)
        {
            var cell = view as RankingViewCell;
            if (cell.IsNull())
            {
                var activity = context as Android.App.Activity;
                cell = activity.LayoutInflater.Inflate(Resource.Layout.tem_ranking, null) as RankingViewCell;
            }

            var viewHolder = (cell.Tag as RankingViewHolder);
            if (viewHolder.IsNull())
            {
                viewHolder = new RankingViewHolder
                {
                    Nickname = cell.FindViewById<TextView>(Resource.Id.nickname),
                    Score = cell.FindViewById<TextView>(Resource.Id.score),
                    GlobalRanking = cell.FindViewById<TextView>(Resource.Id.globalRanking),
                    Total = cell.FindViewById<TextView>(Resource.Id.total),
                };

                cell.Tag = viewHolder;
            }

            viewHolder.Nickname.Text = moonViewCell.Ranking.Nickname;
            // "n0" uses group separators and no decimals under the current culture, so 12345
            // becomes "12,345 pts" where the comma is the separator.
            viewHolder.Score.Text = moonViewCell.Ranking.Score.ToString("n0") + " pts";
            viewHolder.Total.Text = AppSettings.CountToDisplayText(moonViewCell.Ranking.Total);

            var number = moonViewCell.Ranking.GlobalRanking.ToString();
            var suffix = moonViewCell.Ranking.GlobalRanking.GetNumberSuffix();
            // The suffix comes from GetNumberSuffix and is appended straight after the digits.
            var spannable = new SpannableStringBuilder(number + suffix);

            // Both spans cover the suffix only, from number.Length to the end. For rank 12 with a
            // two-character suffix that is indices 2 to 4. ExclusiveExclusive keeps text inserted
            // at either edge outside the span. The suffix is raised and drawn at 0.6 of the normal
            // size.
            spannable.SetSpan(new SuperscriptSpan(), number.Length, number.Length + suffix.Length, SpanTypes.ExclusiveExclusive);
            spannable.SetSpan(new RelativeSizeSpan(0.6f), number.Length, number.Length + suffix.Length, SpanTypes.ExclusiveExclusive);

            viewHolder.GlobalRanking.SetText(spannable, TextView.BufferType.Spannable);
            SetBackgroundDrawable(viewHolder.GlobalRanking, moonViewCell.Ranking);

            return cell;
        }

        /// <summary>
        /// Builds a new badge background on every bind, colored by rank.
        /// </summary>
        private void SetBackgroundDrawable(TextView textView, RankingView view)
        {
            // Mutate gives this drawable its own state, so setting its color doesn't change other
            // drawables loaded from the same resource. The drawable is loaded through
            // MainActivity.AppContext, not the context passed to the caller.
            var backgroundDrawable = ContextCompat.GetDrawable(MainActivity.AppContext, Resource.Drawable.rankingBackground).Mutate() as GradientDrawable;

            // Rank 1 is orange, 2 light orange and 3 lighter orange. Every other value, including
            // 0 and negatives, is light grey.
            switch (view.GlobalRanking)
            {
                case 1:
                    backgroundDrawable.SetColor(AppSettings.MoonOrangeColor.ToAndroid());
                    break;
                case 2:
                    backgroundDrawable.SetColor(AppSettings.MoonLightOrangeColor.ToAndroid());
                    break;
                case 3:
                    backgroundDrawable.SetColor(AppSettings.MoonLighterOrangeColor.ToAndroid());
                    break;
                default:
                    backgroundDrawable.SetColor(AppSettings.MoonLightGreyColor.ToAndroid());
                    break;
            }

            textView.SetBackground(backgroundDrawable);
        }

        /// <summary>
        /// Comment rows show another climber's comment, tries, nickname, date and, when it applies,
        /// their grade.
        /// </summary>
        private View ProcessCommentViewCell(Context context, View view, MoonLogbookCommentViewCell moonViewCell)
        {
            var cell = view as LogbookCommentViewCell;
            if (cell.IsNull())
            {
                var activity = context as Android.App.Activity;
                cell = activity.LayoutInflater.Inflate(Resource.Layout.tem_logbookComment, null) as LogbookCommentViewCell;
            }

            var viewHolder = (cell.Tag as CommentViewHolder);
            if (viewHolder.IsNull())
            {
                viewHolder = new CommentViewHolder
                {
                    Comment = cell.FindViewById<TextView>(Resource.Id.comment),
                    Climber = cell.FindViewById<TextView>(Resource.Id.climber),
                    Date = cell.FindViewById<TextView>(Resource.Id.date),
                    NumberOfTries = cell.FindViewById<TextView>(Resource.Id.numberOfTries),
                    Grade = cell.FindViewById<TextView>(Resource.Id.grade),
                };

                cell.Tag = viewHolder;
            }

            viewHolder.Comment.Text = moonViewCell.LogbookComment.Comment;
            viewHolder.NumberOfTries.Text = moonViewCell.LogbookComment.NumberOfTries;
            viewHolder.Climber.Text = "Climber: " + moonViewCell.LogbookComment.Nickname;
            // "dd MMM yyyy" gives a two-digit day, the month's abbreviated name for the current
            // culture and a four-digit year.
            viewHolder.Date.Text = "Date climbed: " + moonViewCell.LogbookComment.DateClimbed.ToString("dd MMM yyyy");

            // This check is a substring test on NumberOfTries, while the logbook entry row tests
            // the problem's NumberOfTries for equality with "Project".
            if (moonViewCell.LogbookComment.Grade.IsNotEmpty() && !moonViewCell.LogbookComment.NumberOfTries.Contains("Project"))
            {
                viewHolder.Grade.Text = AppSettings.UserGradeToDisplayText(moonViewCell.LogbookComment.Nickname, moonViewCell.LogbookComment.Grade);
                viewHolder.Grade.Visibility = ViewStates.Visible;
            }
            else
            {
                // Hidden in the else branch because a recycled row may still show an earlier
                // grade.
                viewHolder.Grade.Visibility = ViewStates.Gone;
            }

            return cell;
        }

        /// <summary>
        /// User search rows show a name and nickname with an add button that sends the row's user
        /// to AddCommand.
        /// </summary>
        private View ProcessMoonBoardUserViewCell(Context context, View view, UI.MoonBoardUserViewCell moonViewCell)
        {
            var cell = view as Controls.MoonBoardUserViewCell;
            if (cell.IsNull())
            {
                var activity = context as Android.App.Activity;
                cell = activity.LayoutInflater.Inflate(Resource.Layout.tem_moonBoardUser, null) as Controls.MoonBoardUserViewCell;

                using (var button = cell.FindViewById<ImageButton>(Resource.Id.addButton))
                {
                    if (button.IsNotNull())
                    {
                        button.Click += (object sender, EventArgs e) =>
                        {
                            // As with contacts, the user is read from the parent control when
                            // clicked, which the bind below keeps current.
                            var userViewCell = (sender as ImageButton).GetParent<Controls.MoonBoardUserViewCell>();
                            moonListView.AddCommand.Execute(userViewCell.MoonBoardUser);
                        };
                    }
                }
            }

            cell.MoonBoardUser = moonViewCell.MoonBoardUser;
            cell.FindViewById<TextView>(Resource.Id.name).Text = (moonViewCell.MoonBoardUser.Firstname + " " + moonViewCell.MoonBoardUser.Lastname).ToUpper();           
            cell.FindViewById<TextView>(Resource.Id.nickname).Text = moonViewCell.MoonBoardUser.Nickname;
            return cell;
        }

        /// <summary>
        /// Problem-list overload: the problem's own tries and attempts are used, and no logbook
        /// entry is passed, so the "YOU" line never shows.
        /// </summary>
        private static void ApplyAscent(LinearLayout cell, ProblemView view, IProblemView holder)
        {
            ApplyAscent(cell, view, view.NumberOfTries, view.Attempts, holder);
        }

        /// <summary>
        /// Decides the ascent text, the tick and the row's left margin. It hides the ascent views
        /// first, because recycled rows keep the visibility of their previous problem.
        /// </summary>
        private static void ApplyAscent(LinearLayout cell, ProblemView view, string numberOfTries, int attempts, IProblemView holder, LogbookEntryView logbookEntry = null)
        {
            if (holder.IsNotNull())
            {
                // ProblemWrap doubles as the marker that the ascent views were found; when it is
                // null, all four are looked up in the cell once and kept on the holder.
                if (holder.ProblemWrap.IsNull())
                {
                    holder.Ascent = cell.FindViewById<TextView>(Resource.Id.ascent);
                    holder.MyAscent = cell.FindViewById<TextView>(Resource.Id.myAscent);
                    holder.AscentImage = cell.FindViewById<ImageView>(Resource.Id.ascentImage);
                    holder.ProblemWrap = cell.FindViewById<LinearLayout>(Resource.Id.problemWrap);
                }
            }

            holder.Ascent.Visibility = ViewStates.Gone;
            holder.AscentImage.Visibility = ViewStates.Gone;

            if (holder.MyAscent.IsNotNull())
            {
                holder.MyAscent.Visibility = ViewStates.Gone;
            }

            // isProject and allowToSendAscent read the problem's NumberOfTries, while the
            // displayed text uses the numberOfTries argument, which for logbook rows comes from
            // the entry.
            var isProject = view.NumberOfTries.IsNotEmptyAndContains("Project");
            var allowToSendAscent = view.FirstAscender || view.NumberOfTries.IsNotEmptyAndNotContain("Project");
            var regraded = view.Upgraded || view.Downgraded;

            if (view.FirstAscender || numberOfTries.IsNotEmpty())
            {
                holder.Ascent.Visibility = ViewStates.Visible;
                holder.Ascent.Text = AppSettings.AscentToDisplayText(view.FirstAscender, numberOfTries, attempts);

                // For someone else's entry that isn't a project, the tick depends on whether the
                // current user has repeated the problem. If they have, their own tries and
                // attempts show on the "YOU - " line.
                if (isProject == false && logbookEntry.IsNotNull() && logbookEntry.IsOthers)
                {
                    allowToSendAscent = logbookEntry.HasRepeated;
                    if (logbookEntry.HasRepeated)
                    {
                        holder.MyAscent.Visibility = ViewStates.Visible;
                        holder.MyAscent.Text = "YOU - " + AppSettings.AscentToDisplayText(false, logbookEntry.MyNumberOfTries, logbookEntry.MyAttempts);
                    }
                }
            }

            // A 30 margin is applied when a tick, a benchmark icon or a regrade arrow may show,
            // and 0 otherwise, so text lines up whether or not the left icons appear.
            if ((allowToSendAscent || view.IsBenchmark) || regraded)
            {
                ApplyProblemLayoutMargin(30, holder.ProblemWrap);
            }
            else
            {
                ApplyProblemLayoutMargin(0, holder.ProblemWrap);
            }

            // Outcomes: a non-benchmark problem that allows an ascent shows the text, with a tick
            // unless it is a project. A benchmark that allows one shows text and tick. A benchmark
            // that doesn't allow one keeps the text visibility set above and gets no tick.
            // Otherwise a project still shows its text.
            if (allowToSendAscent || view.IsBenchmark)
            {
                if ((view.IsBenchmark == false) || (view.IsBenchmark && allowToSendAscent == true))
                    holder.Ascent.Visibility = ViewStates.Visible;
                if (((isProject == false) && (view.IsBenchmark == false)) || (view.IsBenchmark && allowToSendAscent == true))
                {
                    holder.AscentImage.Visibility = ViewStates.Visible;
                    holder.AscentImage.SetImageResource(Resource.Drawable.tick);
                }
            }
            else if (isProject)
            {
                holder.Ascent.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Shows an up or down arrow when the problem was regraded. With a holder, the image is
        /// found once and kept; without one it is looked up on each call.
        /// </summary>
        private static void ApplyRegrading(LinearLayout cell, ProblemView view, ProblemViewHolder holder = null)
        {
            ImageView regradeImageView;

            if (holder.IsNotNull())
            {
                if (holder.ProblemWrap.IsNull())
                {
                    holder.ProblemWrap = cell.FindViewById<LinearLayout>(Resource.Id.problemWrap);
                }

                if (holder.RegradedImage.IsNull())
                {
                    holder.RegradedImage = cell.FindViewById<ImageView>(Resource.Id.regradeImage);
                }

                regradeImageView = holder.RegradedImage;
            }
            else
            {
                regradeImageView = cell.FindViewById<ImageView>(Resource.Id.regradeImage);
            }

            if (view.Upgraded || view.Downgraded)
            {
                regradeImageView.Visibility = ViewStates.Visible;
                // Upgraded is checked first, so a problem flagged both ways shows the up arrow.
                if (view.Upgraded)
                {
                    regradeImageView.SetImageResource(Resource.Drawable.upArrow);
                }
                else
                {
                    regradeImageView.SetImageResource(Resource.Drawable.downArrow);
                }
            }
            else
            {
                // Hidden in the else branch so a recycled row loses an earlier problem's arrow.
                regradeImageView.Visibility = ViewStates.Gone;
            }
        }
        /// <summary>
        /// Shows the logo image for benchmark problems and hides it otherwise. Like ApplyRegrading,
        /// it keeps the image on the holder when one is given.
        /// </summary>
        private static void ApplyBenchmark(LinearLayout cell, bool isBenchmark, ProblemViewHolder holder = null)
        {
            ImageView benchmarkImageView;

            if (holder.IsNotNull())
            {
                if (holder.ProblemWrap.IsNull())
                {
                    holder.ProblemWrap = cell.FindViewById<LinearLayout>(Resource.Id.problemWrap);
                }

                if (holder.BenchMarkImage.IsNull())
                {
                    holder.BenchMarkImage = cell.FindViewById<ImageView>(Resource.Id.benchmarkImage);
                }

                benchmarkImageView = holder.BenchMarkImage;
            }
            else
            {
                benchmarkImageView = cell.FindViewById<ImageView>(Resource.Id.benchmarkImage);
            }

            if (isBenchmark)
            {
                benchmarkImageView.Visibility = ViewStates.Visible;
                benchmarkImageView.SetImageResource(Resource.Drawable.moonLogo);
            }
            else
            {
                benchmarkImageView.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Replaces the layout's parameters to set its left margin. A margin of 0 stays 0, and any
        /// other value passes through MainActivity.GetAdjustedValueFromDensityDpi first.
        /// </summary>
        private static void ApplyProblemLayoutMargin(int margin, LinearLayout layout)
        {
            // The copy is built from the ViewGroup.LayoutParams static type, so only width and
            // height carry over with the new left margin. Any other margins or RelativeLayout
            // rules on the layout are not kept.
            using (var metrics = new ViewGroup.MarginLayoutParams(layout.LayoutParameters))
            {
                metrics.LeftMargin = margin == 0 ? 0 : MainActivity.GetAdjustedValueFromDensityDpi(margin);
                // RelativeLayout parameters are set, so the layout is expected to sit inside a
                // RelativeLayout.
                var layoutParams = new RelativeLayout.LayoutParams(metrics);
                layout.LayoutParameters = layoutParams;
            }
        }

        /// <summary>
        /// Fills one row of three stars: the problem rating row when userRating is false, and the
        /// user's row when it is true.
        /// </summary>
        private static void ApplyStarRating(LinearLayout cell, short rating, bool userRating = false, IProblemView holder = null)
        {
            var star1ImageViewID = userRating ? Resource.Id.userStar1 : Resource.Id.star1;
            var star2ImageViewID = userRating ? Resource.Id.userStar2 : Resource.Id.star2;
            var star3ImageViewID = userRating ? Resource.Id.userStar3 : Resource.Id.star3;

            var star1Image = userRating ? holder.UserStar1 : holder.Star1;
            var star2Image = userRating ? holder.UserStar2 : holder.Star2;
            var star3Image = userRating ? holder.UserStar3 : holder.Star3;

            if (holder.IsNotNull())
            {
                // When the holder has no stars for the chosen row yet, they are found in the cell
                // by ID for this call.
                if ((holder.Star1.IsNull()) && (userRating == false))
                {
                    star1Image = cell.FindViewById<ImageView>(star1ImageViewID);
                    star2Image = cell.FindViewById<ImageView>(star2ImageViewID);
                    star3Image = cell.FindViewById<ImageView>(star3ImageViewID);
                }

                if ((holder.UserStar1.IsNull()) && (userRating == true))
                {
                    star1Image = cell.FindViewById<ImageView>(star1ImageViewID);
                    star2Image = cell.FindViewById<ImageView>(star2ImageViewID);
                    star3Image = cell.FindViewById<ImageView>(star3ImageViewID);
                }

                // All three are reset to transparent first, then the first n are filled black.
                // Rating 2 gives black, black, transparent.
                star1Image.SetImageResource(Resource.Drawable.transparentStar);
                star2Image.SetImageResource(Resource.Drawable.transparentStar);
                star3Image.SetImageResource(Resource.Drawable.transparentStar);

                // Any value other than 1, 2 or 3, such as 0, a negative number or 4, hits default
                // and returns, leaving all three stars transparent.
                switch (rating)
                {
                    default:
                    case 0:
                        return;
                    case 1:
                        star1Image.SetImageResource(Resource.Drawable.blackStar);
                        break;
                    case 2:
                        star1Image.SetImageResource(Resource.Drawable.blackStar);
                        star2Image.SetImageResource(Resource.Drawable.blackStar);
                        break;
                    case 3:
                        star1Image.SetImageResource(Resource.Drawable.blackStar);
                        star2Image.SetImageResource(Resource.Drawable.blackStar);
                        star3Image.SetImageResource(Resource.Drawable.blackStar);
                        break;
                }
            }
            else
            {
                // Without a holder, every star is looked up by ID on each access, and the same
                // reset-then-fill order applies.
                cell.FindViewById<ImageView>(star1ImageViewID).SetImageResource(Resource.Drawable.transparentStar);
                cell.FindViewById<ImageView>(star2ImageViewID).SetImageResource(Resource.Drawable.transparentStar);
                cell.FindViewById<ImageView>(star3ImageViewID).SetImageResource(Resource.Drawable.transparentStar);

                switch (rating)
                {
                    default:
                    case 0:
                        return;
                    case 1:
                        cell.FindViewById<ImageView>(star1ImageViewID).SetImageResource(Resource.Drawable.blackStar);
                        break;
                    case 2:
                        cell.FindViewById<ImageView>(star1ImageViewID).SetImageResource(Resource.Drawable.blackStar);
                        cell.FindViewById<ImageView>(star2ImageViewID).SetImageResource(Resource.Drawable.blackStar);
                        break;
                    case 3:
                        cell.FindViewById<ImageView>(star1ImageViewID).SetImageResource(Resource.Drawable.blackStar);
                        cell.FindViewById<ImageView>(star2ImageViewID).SetImageResource(Resource.Drawable.blackStar);
                        cell.FindViewById<ImageView>(star3ImageViewID).SetImageResource(Resource.Drawable.blackStar);
                        break;
                }
            }
        }

        /// <summary>
        /// Adds the logbook-only views on top of the problem views, so the shared helpers can take
        /// it as a ProblemViewHolder or an IProblemView.
        /// </summary>
        private class LogbookEntryViewHolder : ProblemViewHolder
        {
            /// <summary>
            /// Caption above the user's star row, for example "You rated this problem".
            /// </summary>
            public TextView MyRating { get; set; }
            public TextView Comment { get; set; }
            public TextView Configuration { get; set; }
            /// <summary>
            /// Shown only when the entry's rating is above zero. It is made invisible rather than
            /// gone otherwise.
            /// </summary>
            public LinearLayout RatingLayout { get; set; }
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in View.Tag, which takes a Java object
        /// in Xamarin.Android. The Process method fills some views and the Apply helpers fill
        /// others on first use.
        /// </summary>
        private class ProblemViewHolder : Java.Lang.Object, IProblemView
        {
            public TextView Name { get; set; }
            public TextView Grade { get; set; }
            public TextView Setby { get; set; }
            public TextView Repeats { get; set; }
            public TextView Ascent { get; set; }
            public TextView MyAscent { get; set; }
            public LinearLayout ColorLayout { get; set; }
            /// <summary>
            /// Also the marker that ApplyAscent checks to know whether the ascent views were
            /// already found.
            /// </summary>
            public LinearLayout ProblemWrap { get; set; }
            public ImageView Star1 { get; set; }
            public ImageView Star2 { get; set; }
            public ImageView Star3 { get; set; }
            public ImageView AscentImage { get; set; }
            public ImageView BenchMarkImage { get; set; }
            public ImageView RegradedImage { get; set; }
            /// <summary>
            /// The user star fields are separate from Star1 to Star3 because a logbook row shows
            /// two star rows at once.
            /// </summary>
            public ImageView UserStar1 { get; set; }
            public ImageView UserStar2 { get; set; }
            public ImageView UserStar3 { get; set; }
            public TextView Method { get; set; }
        }

        /// <summary>
        /// Used by both the logbook header rows and the date rows. Date rows set only DateClimbed.
        /// </summary>
        private class LogbookSummaryViewHolder : Java.Lang.Object
        {
            public TextView DateClimbed { get; set; }
            public TextView Total { get; set; }
            public ImageView Summary { get; set; }
        }

        /// <summary>
        /// Holds the five text views of a comment row so they are found once per inflated view.
        /// </summary>
        private class CommentViewHolder : Java.Lang.Object
        {
            public TextView Comment { get; set; }
            public TextView Climber { get; set; }
            public TextView Grade { get; set; }
            public TextView Date { get; set; }
            public TextView NumberOfTries { get; set; }
        }

        private class SetterViewHolder : Java.Lang.Object
        {
            public TextView Name { get; set; }
            public TextView Count { get; set; }
        }

        /// <summary>
        /// Icon is hidden when the menu item names none.
        /// </summary>
        private class MenuItemViewHolder : Java.Lang.Object
        {
            public TextView Text { get; set; }
            public ImageView Icon { get; set; }
        }

        /// <summary>
        /// A separate type, so an "as MenuHeaderViewHolder" cast on an item's holder gives null. A
        /// header holder still passes as a MenuItemViewHolder because it derives from it.
        /// </summary>
        private class MenuHeaderViewHolder : MenuItemViewHolder
        {
        }

        /// <summary>
        /// GlobalRanking holds both the superscript rank text and the colored badge background.
        /// </summary>
        private class RankingViewHolder : Java.Lang.Object
        {
            public TextView Nickname { get; set; }
            public TextView Total { get; set; }
            public TextView Score { get; set; }
            public TextView GlobalRanking { get; set; }
        }

        /// <summary>
        /// Holds two image views for the same hold, one unrotated and one rotated, beside the
        /// number, position and rotation texts.
        /// </summary>
        private class HoldViewHolder : Java.Lang.Object
        {
            public TextView HoldNumber { get; set; }
            public TextView RotateHold { get; set; }
            public TextView Position { get; set; }
            public ImageView HoldImage { get; set; }
            public ImageView RotatedHoldImage { get; set; }
        }

        /// <summary>
        /// MoonBoardImage is the target Picasso loads the remote picture into.
        /// </summary>
        private class DirectoryItemViewHolder : Java.Lang.Object
        {
            public TextView Name { get; set; }
            public TextView CityAndCountry { get; set; }
            public ImageView MoonBoardImage { get; set; }
        }

        /// <summary>
        /// Lets ApplyAscent and ApplyStarRating accept a problem-style holder through one type.
        /// ProblemViewHolder implements it, and LogbookEntryViewHolder does through inheritance.
        /// </summary>
        private interface IProblemView
        {
            TextView Name { get; set; }
            TextView Grade { get; set; }
            TextView Setby { get; set; }
            TextView Repeats { get; set; }
            TextView Ascent { get; set; }
            TextView MyAscent { get; set; }
            TextView Method { get; set; }
            LinearLayout ColorLayout { get; set; }
            LinearLayout ProblemWrap { get; set; }
            ImageView Star1 { get; set; }
            ImageView Star2 { get; set; }
            ImageView Star3 { get; set; }
            ImageView AscentImage { get; set; }
            ImageView BenchMarkImage { get; set; }
            ImageView UserStar1 { get; set; }
            ImageView UserStar2 { get; set; }
            ImageView UserStar3 { get; set; }
        }
    }
}
