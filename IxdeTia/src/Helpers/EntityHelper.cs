/*
 * Copies fields between view objects and storage entities for lists, logbook entries, problems,
 * moves and locations. Each method builds a new object by plain assignment and leaves its input
 * unchanged. MyListToAPIListView also looks up the list's problem ids, and ProblemViewToMyProblem
 * takes the setter from App.Climber.
 */
using System;
using System.Linq;
using IxdeTia.Data.Entities;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Shared.Views;

namespace IxdeTia.Helpers
{
    /// <summary>
    /// Entity Helper
    /// </summary>
    public static class EntityHelper
    {
        public static MyList APIListViewToMyList(this APIListView view)
        {
            // A list converted from the API view always starts as private.
            return new MyList()
            {
                ApiId = view.ApiId,
                Name = view.Name,
                Description = view.Description,
                HoldsetupId = view.HoldsetupId,
                ConfigurationId = view.ConfigurationId,
                State = Shared.State.Private
            };
        }

        public static MyList ShareItemToMyList(ShareItem item)
        {
            // The share item's Meta becomes the list colour, and State keeps its default.
            return new MyList()
            {
                ApiId = item.ApiId,
                Name = item.Name,
                Description = item.Description,
                HoldsetupId = item.HoldsetupId,
                ConfigurationId = item.ConfigurationId,
                Color = item.Meta
            };
        }

        public static APIListView MyListToAPIListView(this MyList list)
        {
            // Items come from a separate lookup by the local list Id, not from the entity itself.
            return new APIListView()
            {
                Id = list.Id,
                ApiId = list.ApiId,
                Name = list.Name,
                ConfigurationId = list.ConfigurationId,
                Description = list.Description,
                HoldsetupId = list.HoldsetupId,
                Items = MyListView.GetAllProblemIds(list.Id).ToList()
            };
        }

        public static LogbookEntry LogbookViewToLogbookEntry(this LogbookEntryView view)
        {
            // Stores the problem's ApiId, not its local Id, so view.Problem must be set. The climb
            // date keeps only its day and is pinned to 23:59:00; e.g. a climb logged at 14:30
            // becomes 23:59 the same day. MoonBoardDirectoryId is 0 when no MoonBoard is set.
            return new LogbookEntry()
            {
                ApiId = view.ApiId,
                ProblemId = view.Problem.ApiId,
                Grade = view.Grade,
                NumberOfTries = view.NumberOfTries,
                Rating = view.Rating,
                DateClimbed = new DateTime(view.DateClimbed.Year, view.DateClimbed.Month, view.DateClimbed.Day, 23, 59, 0),
                Comment = view.Comment,
                Attempts = view.Attempts,
                DateInserted = view.EntryDate,
                MoonBoardDirectoryId = view.MoonBoard.IsNull() ? 0 : view.MoonBoard.ApiId
            };
        }

        public static Problem ProblemViewToProblem(this ProblemView view)
        {
            // Copies the fields one to one, except DateInserted, which goes through
            // ToCurrentDateTimeIfNull.
            return new Problem()
            {
                Id = view.Id,
                ApiId = view.ApiId,
                Name = view.Name,
                SetbyId = view.SetbyId,
                Setby = view.Setby,
                Grade = view.Grade,
                UserRating = view.UserRating,
                Repeats = view.Repeats,
                IsBenchmark = view.IsBenchmark,
                MoonBoardConfigurationId = view.MoonBoardConfigurationId,
                Method = view.Method,
                DateInserted = view.DateInserted.ToCurrentDateTimeIfNull(),
                DateUpdated = view.DateUpdated,
                HasBetaVideo = view.HasBetaVideo,
                Upgraded = view.Upgraded,
                Downgraded = view.Downgraded,
                IsMaster = view.IsMaster
            };
        }

        public static MyProblem ProblemViewToMyProblem(ProblemView view)
        {
            // SetbyId and Setby come from App.Climber rather than from the view, so the problem is
            // credited to the current climber.
            return new MyProblem()
            {
                Id = view.Id,
                ApiId = view.ApiId,
                Name = view.Name,
                Grade = view.Grade,
                SetbyId = App.Climber.UserId,
                Setby = App.Climber.Nickname,
                MoonBoardConfigurationId = view.MoonBoardConfigurationId,
                Method = view.Method,
                DateInserted = view.DateInserted.ToCurrentDateTimeIfNull()
            };
        }

        public static Move MoveViewToMove(this MoveView view, int problemId)
        {
            // Problem_Id comes from the problemId argument, which links the move to the caller's
            // problem row rather than to anything on the view.
            return new Move()
            {
                Id = view.Id,
                ApiId = view.ApiId,
                Description = view.Description,
                IsStart = view.IsStart,
                IsEnd = view.IsEnd,
                Problem_Id = problemId,
            };
        }

        public static MyProblemMove MoveViewToMyProblemMove(MoveView view, int problemId)
        {
            // Unlike MoveViewToMove, no ApiId is copied.
            return new MyProblemMove()
            {
                Id = view.Id,
                Description = view.Description,
                IsStart = view.IsStart,
                IsEnd = view.IsEnd,
                Problem_Id = problemId,
            };
        }

        public static Location LocationViewToLocation(LocationView view, int holdsetId)
        {
            // Only Id and Description are copied.
            return new Location()
            {
                Id = view.Id,
                Description = view.Description
            };
        }
    }
}
