/*
 * Turns stored problem rows into bindable, JSON-serializable views and writes edits back. The
 * static factories build a view from a Problem or MyProblem entity: they resolve the hold setup
 * from App.Holdsetups, convert grades through GradeView and look up the board configuration's
 * description. For Problem they also read the earliest logbook entry. CloneFromView copies another
 * view instead. Update writes the editable fields to the problem table and inserts a row when none
 * matches Id. Moves start empty in every factory, and GetMoves fills them from the move
 * repository.
 */
using System;
using System.Linq;
using IxdeTia.Data.Entities;
using IxdeTia.Extensions;
using Newtonsoft.Json;
using System.Collections.Generic;
using Xamarin.Forms;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace IxdeTia.DataViews
{

    public class ProblemView : BaseView, IValueConverter, IBelongsToList<ProblemView>
    {
        /// <summary>
        /// Backing field for UserRating; its setter raises notification only when the value
        /// actually changes.
        /// </summary>
        private short userRating;
        /// <summary>
        /// Backing field for NumberOfTries, which holds logbook text that can be "Project".
        /// </summary>
        private string numberOfTries;

        /// <summary>
        /// Set by the FromEntity overload that takes a list; ProblemDetailString checks whether it
        /// is null.
        /// </summary>
        [JsonIgnore]
        public MyListView MyList { get; set; }

        /// <summary>
        /// The owning collection, e.g. TimerSetView assigns itself here when it loads problems.
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<ProblemView> BelongsToList { get; set; }

        /// <summary>
        /// Joins the view-problem base URL, ApiId and a URL-friendly form of Name, e.g. ApiId 42
        /// gives the base URL followed by "42/" and the converted name.
        /// </summary>
        [JsonIgnore]
        public string ShareUrl => $"{TextResources.MoonBoardViewProblemUrl}{ApiId}/{Name.ToPrettyUrl()}";

        /// <summary>
        /// Result kind carried by IsDuplicate.
        /// </summary>
        public enum DuplicateType { None = 0, Name = 1, Moves = 2 };

        public string Name { get; set; }

        public string Grade { get; set; }

        public string ProblemType { get; set; }

        public string Setby { get; set; }

        public string SetbyId { get; set; }

        public int Repeats { get; set; }

        public bool IsBenchmark { get; set; }

        public bool IsMaster { get; set; }

        /// <summary>
        /// A value above zero makes the factories look up the configuration's description; zero
        /// skips the lookup.
        /// </summary>
        public int MoonBoardConfigurationId { get; set; }

        /// <summary>
        /// Filled only from the configuration table and left out of JSON.
        /// </summary>
        [JsonIgnore]
        public string MoonBoardConfiguration { get; set; }

        public bool HasBetaVideo { get; set; }

        public bool Upgraded { get; set; }

        public bool Downgraded { get; set; }

        public string Method { get; set; }

        /// <summary>
        /// Derived differently per factory: by UserId against SetbyId for Problem, by
        /// case-insensitive nickname against Setby in CloneFromView, and set to true for MyProblem.
        /// </summary>
        [JsonIgnore]
        public bool FirstAscender { get; set; }

        /// LOGBOOK
        [JsonIgnore]
        public string MyGrade { get; set; }

        /// <summary>
        /// Raises "NumberOfTries" only on a real change, so assigning the same text again causes no
        /// binding refresh.
        /// </summary>
        [JsonIgnore]
        public string NumberOfTries
        {
            get => numberOfTries;
            set
            {
                if (numberOfTries != value)
                {
                    numberOfTries = value;
                    SetPropertyChanged("NumberOfTries");
                }
            }
        }

        [JsonIgnore]
        public DateTime? LogbookDateClimbed { get; set; }

        /// <summary>
        /// Copied from the chosen logbook entry in FromEntity(Problem).
        /// </summary>
        [JsonIgnore]
        public int Attempts { get; set; }

        /// <summary>
        /// Serialized, unlike the logbook members, and raises "UserRating" only when the value
        /// differs.
        /// </summary>
        public short UserRating
        {
            get => userRating;
            set
            {
                if (userRating != value)
                {
                    userRating = value;
                    SetPropertyChanged("UserRating");
                }
            }
        }

        /// <summary>
        /// Factory-built views get a new HoldsetupView with just Id and Description; NewProblem
        /// instead shares App.MyMoonboard.Holdsetup itself.
        /// </summary>
        public HoldsetupView Holdsetup { get; set; }

        public List<HoldsetView> Holdsets { get; set; }

        /// <summary>
        /// Never null after any factory, but empty until GetMoves runs or moves are added.
        /// </summary>
        public List<MoveView> Moves { get; set; }

        /// <summary>
        /// Needs at least one move, a name, a hold setup that has a description, and a grade;
        /// Method is required only when the current board's setup allows climb methods. Holdsetup
        /// is null-checked before Description is read.
        /// </summary>
        [JsonIgnore]
        public bool IsValid =>
            (Moves.Count > 0 && Name.IsNotEmpty() && Holdsetup.IsNotNull() && Holdsetup.Description.IsNotEmpty()
            && (App.MyMoonboard.Holdsetup.AllowClimbMethods ? Method.IsNotEmpty() : true) &&
            Grade.IsNotEmpty());

        /// <summary>
        /// True only when DateInserted falls on today's local calendar date; a null DateInserted
        /// compares unequal, so it gives false.
        /// </summary>
        [JsonIgnore]
        public bool IsNew
        {
            get
            {
                var dateInsertedWithoutTime = DateInserted?.Date;
                var nowWithoutTime = DateTime.Now.Date;
                if (dateInsertedWithoutTime == nowWithoutTime)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Only the setter's own problem with zero repeats qualifies.
        /// </summary>
        [JsonIgnore]
        public bool CanBeRemoved => FirstAscender && Repeats == 0;

        /// <summary>
        /// Starts with an empty Moves list so that IsValid and IsValidForLightingUp can read Count
        /// without a null check.
        /// </summary>
        public static ProblemView NewProblem() =>
            new ProblemView
            {
                Holdsetup = App.MyMoonboard.Holdsetup,
                Moves = new List<MoveView>()
            };

        /// <summary>
        /// Name, Grade, Setby and the climber nickname must be non-null because ToUpper is called
        /// on them. Moves are not copied, so the clone starts empty. With excludeId the Id is 0, so
        /// a later Update finds no row and inserts a new one.
        /// </summary>
        public static ProblemView CloneFromView(ProblemView view, bool convertToVGrade = false, bool excludeId = false) =>
            new ProblemView
            {
                Id = excludeId ? 0 : view.Id,
                ApiId = view.ApiId,
                Grade = view.Grade.ToUpper(),
                Name = view.Name.ToUpper(),
                SetbyId = view.SetbyId,
                Setby = view.Setby,
                UserRating = view.UserRating,
                Moves = new List<MoveView>(),
                Holdsetup = view.Holdsetup,
                Repeats = view.Repeats,
                FirstAscender = App.Climber.Nickname.ToUpper() == view.Setby.ToUpper(),
                IsBenchmark = view.IsBenchmark,
                MyGrade = view.MyGrade,
                NumberOfTries = view.NumberOfTries,
                DateInserted = view.DateInserted,
                Method = view.Method,
                MoonBoardConfigurationId = view.MoonBoardConfigurationId,
                HasBetaVideo = view.HasBetaVideo,
                Upgraded = view.Upgraded,
                Downgraded = view.Downgraded
            };

        /// <summary>
        /// Matches on apiid rather than the local id. It returns null when no row exists and builds
        /// the view with the board's V-grade setting and no logbook data.
        /// </summary>
        public static ProblemView FromApiId(int Id)
        {
            var entity = App.Workunit.ProblemRepository.FindBySql("select * from problem where apiid = ?", Id);
            if (entity.IsNull())
                return null;
            return FromEntity(entity, App.MyMoonboard.UseVGrade, false);
        }

        /// <summary>
        /// A null entity gives null.
        /// </summary>
        public static ProblemView FromEntity(Problem p, bool convertToVGrade = false, bool includeLogbook = true)
        {
            if (p.IsNull())
                return null;
            try
            {
                // First throws InvalidOperationException when no loaded hold setup has the
                // entity's SetupId.
                var _holdsetup = App.Holdsetups.First(it => it.Id == p.SetupId);

                var view = new ProblemView
                {
                    Id = p.Id,
                    ApiId = p.ApiId,
                    Grade = p.Grade.ToUpper(),
                    Name = p.Name.ToUpper(),
                    SetbyId = p.SetbyId,
                    Setby = p.Setby,
                    Repeats = p.Repeats,
                    UserRating = p.UserRating,
                    Moves = new List<MoveView>(),
                    Method = p.Method,
                    MoonBoardConfigurationId = p.MoonBoardConfigurationId,
                    Holdsetup = new HoldsetupView
                    {
                        Id = _holdsetup.Id,
                        Description = _holdsetup.Description
                    },
                    FirstAscender = App.Climber.UserId == p.SetbyId,
                    IsBenchmark = p.IsBenchmark,
                    IsMaster = p.IsMaster,
                    DateInserted = p.DateInserted.ToCurrentDateTimeIfNull(),
                    HasBetaVideo = p.HasBetaVideo,
                    Upgraded = p.Upgraded,
                    Downgraded = p.Downgraded
                };

                // Grade conversion runs on the finished view, and its result replaces the view.
                view = GradeView.ConvertGrades(view, convertToVGrade, true);

                // Logbook rows are keyed by the problem's ApiId. The earliest entry by dateclimbed
                // wins, but if it is "Project" the earliest non-project entry is used instead. For
                // example, entries Project then a later send yield the send; with only a Project
                // entry, Project is kept.
                if (includeLogbook)
                {
                    var lbEntryEntity = App.Workunit.Context.FindWithQuery<LogbookEntry>(
                        "select * from logbookentry where problemid = ? order by dateclimbed asc limit 1", p.ApiId);
                    if (lbEntryEntity.IsNotNull())
                    {
                        if (lbEntryEntity.NumberOfTries == "Project")
                        {
                            //We look for an earlier try, not a project
                            var entryNotProject = App.Workunit.Context.FindWithQuery<LogbookEntry>(
                                "select * from logbookentry where problemid = ? and numberoftries != 'Project' order by dateclimbed asc limit 1", 
                                p.ApiId);
                            if (entryNotProject.IsNotNull())
                            {
                                lbEntryEntity = entryNotProject;
                            }
                        }
                        view.NumberOfTries = lbEntryEntity.NumberOfTries;
                        view.MyGrade = lbEntryEntity.Grade;
                        view.Attempts = lbEntryEntity.Attempts;
                    }
                }

                //Get moonboard Configuration name
                if (view.MoonBoardConfigurationId > 0)
                {
                    // A configuration id with no matching row leaves MoonBoardConfiguration null.
                    var mbConfigEntity = App.Workunit.Context.FindWithQuery<MoonBoardConfiguration>(
                        "select * from moonboardconfiguration where Id = ? limit 1", view.MoonBoardConfigurationId);
                    if (mbConfigEntity.IsNotNull())
                    {
                        view.MoonBoardConfiguration = mbConfigEntity.Description;
                    }
                }

                return view;
            }
            catch (NullReferenceException)
            {
                // Rethrows with the original stack trace, so callers see the exception as if it
                // were not caught.
                throw;
            }
        }
        /// <summary>
        /// For the user's own problems: no logbook lookup, FirstAscender is set to true, and
        /// rating, repeats, benchmark and flag fields keep their defaults.
        /// </summary>
        public static ProblemView FromEntity(MyProblem p, bool convertToVGrade = false)
        {
            if (p.IsNull())
                return null;
            // Throws InvalidOperationException if no hold setup matches SetupId, like the Problem
            // overload.
            var _holdsetup = App.Holdsetups.First(it => it.Id == p.SetupId);

            var view = new ProblemView
            {
                Id = p.Id,
                ApiId = p.ApiId,
                Grade = p.Grade.ToUpper(),
                Name = p.Name.ToUpper(),
                Moves = new List<MoveView>(),
                Method = p.Method,
                SetbyId = p.SetbyId,
                Setby = p.Setby,
                MoonBoardConfigurationId = p.MoonBoardConfigurationId,
                Holdsetup = new HoldsetupView
                {
                    Id = _holdsetup.Id,
                    Description = _holdsetup.Description
                },
                FirstAscender = true,
                DateInserted = p.DateInserted.ToCurrentDateTimeIfNull()
            };
            view = GradeView.ConvertGrades(view, convertToVGrade, true);

            //Get moonboard Configuration name
            if (view.MoonBoardConfigurationId > 0)
            {
                var mbConfigEntity = App.Workunit.Context.FindWithQuery<MoonBoardConfiguration>(
                    "select * from moonboardconfiguration where Id = ? limit 1", view.MoonBoardConfigurationId);
                if (mbConfigEntity.IsNotNull())
                {
                    view.MoonBoardConfiguration = mbConfigEntity.Description;
                }
            }

            return view;

        }
        /// <summary>
        /// Loads with logbook data, then attaches the list that ProblemDetailString consults.
        /// </summary>
        public static ProblemView FromEntity(Problem p, MyListView withList, bool convertToVGrade = false)
        {
            var vm = FromEntity(p, convertToVGrade, true);
            vm.MyList = withList;

            return vm;
        }

        /// <summary>
        /// Only needs moves, so it is false until GetMoves has filled them.
        /// </summary>
        [JsonIgnore]
        public bool IsValidForLightingUp => Moves.Count > 0;

        /// <summary>
        /// Searches by case-insensitive name within the current board's hold setup, and also within
        /// its configuration when that id is above zero. It uses App.MyMoonboard rather than this
        /// view's own Holdsetup. Any hit reports Name.
        /// </summary>
        [JsonIgnore]
        public ReturnValue<ProblemView, DuplicateType> IsDuplicate
        {
            get
            {
                var result = new ReturnValue<ProblemView, DuplicateType>() { Value = DuplicateType.None };
                Problem entity;
                if (App.MyMoonboard.MoonBoardConfigurationId > 0)
                {
                    entity = App.Workunit.ProblemRepository.FindBySql(
                        "select * from problem where lower(name) = ? and setupid = ? and moonboardconfigurationid = ? limit 1",
                        Name.ToLower(), App.MyMoonboard.Holdsetup.Id, App.MyMoonboard.MoonBoardConfigurationId);
                }
                else
                {
                    entity = App.Workunit.ProblemRepository.FindBySql(
                        "select * from problem where lower(name) = ? and setupid = ? limit 1",
                        Name.ToLower(), App.MyMoonboard.Holdsetup.Id);
                }
                if (entity.IsNotNull())
                {
                    result.Value = DuplicateType.Name;
                    return result;
                }
                return result;
            }
        }

        /// <summary>
        /// Formats as "Name, Grade", e.g. "CRIMPY, 7A", or returns empty when Name is empty.
        /// </summary>
        [JsonIgnore]
        public string ProblemString
        {
            get
            {
                if (Name.IsEmpty()) return string.Empty;
                return $"{Name}, {Grade}";
            }
        }

        /// <summary>
        /// Returns empty only when MyList is null and Name is empty. Otherwise it gives "SET BY: "
        /// plus the uppercased setter, with nothing after the colon when Setby is null.
        /// </summary>
        [JsonIgnore]
        public string ProblemDetailString
        {
            get
            {
                if (MyList.IsNull() && Name.IsEmpty()) return string.Empty;
                return $"SET BY: {Setby?.ToUpper()}";
            }
        }

        /// <summary>
        /// Finds the row by local Id, or starts a fresh entity. V-grade text is converted to the
        /// font scale before storing. Upgraded, Downgraded, IsMaster and ApiId are not written.
        /// </summary>
        public void Update()
        {
            var entity = App.Workunit.ProblemRepository.FindBySql("select * from problem where id = ? limit 1", Id);
            if (entity.IsNull())
                entity = new Problem();

            entity.Name = Name;
            entity.Setby = Setby;
            entity.SetbyId = SetbyId;
            entity.Grade = Grade.IsVGrade() ? GradeView.VGradeToFontGrade(Grade) : Grade;
            entity.UserRating = UserRating;
            entity.SetupId = Holdsetup.Id;
            entity.IsBenchmark = IsBenchmark;
            entity.Method = Method;
            entity.Repeats = Repeats;
            entity.HasBetaVideo = HasBetaVideo;
            entity.MoonBoardConfigurationId = MoonBoardConfigurationId;
            // A positive entity Id means the row exists; otherwise it is inserted and entity.Id is
            // copied back, so a later Update takes the update branch.
            if (entity.Id > 0)
            {
                App.Workunit.ProblemRepository.Update(entity);
            }
            else
            {
                App.Workunit.ProblemRepository.Insert(entity);
                Id = entity.Id;
            }
        }

        /// <summary>
        /// Compares only local Ids; a null argument gives false.
        /// </summary>
        public bool EqualsProblem(ProblemView view)
        {
            if (view.IsNull())
                return false;
            return Id == view.Id;
        }

        /// <summary>
        /// Loads only while Moves is empty, so repeated calls do not duplicate moves. Rows are
        /// matched by Problem_Id against the local Id.
        /// </summary>
        public void GetMoves()
        {
            if (Moves.Count == 0 )
            {
                App.Workunit.MoveRepository.Get<Data.Entities.Move>(it => it.Problem_Id == Id).ForEach(
                    m => {
                        var move = new MoveView
                        {
                            Id = m.Id,
                            Description = m.Description,
                            IsStart = m.IsStart,
                            IsEnd = m.IsEnd
                        };
                        Moves.Add(move);
                    });
            }

        }

        /// <summary>
        /// Identity conversion: bindings receive the value unchanged in both directions.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// Serializes to JSON with null members omitted; [JsonIgnore] members such as logbook data
        /// and ShareUrl never appear.
        /// </summary>
        public override string ToString()
        {
            var settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            var jsonString = JsonConvert.SerializeObject(this, settings);
            return jsonString;
        }
    }
}
