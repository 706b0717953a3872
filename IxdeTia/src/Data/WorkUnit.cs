/*
 * Holds the app's SQLite connection and hands out repositories that all share it. Callers take the
 * process-wide object from Instance, set DatabasePath, then call Initialize. Initialize opens the
 * database file, creates the tables and seeds the grade rows. Until then Context is null, and any
 * repository built would get that null. Each repository property builds its repository on first
 * access and caches it in a field. Dispose closes and releases the connection.
 */
using IxdeTia.Data.Entities;
using IxdeTia.Data.Repositories;
using IxdeTia.Extensions;
using SQLite;
using System;
using System.Linq;

namespace IxdeTia.Data
{
    public class Workunit : IDisposable
    {
        /// <summary>
        /// Cached repositories, each created on the first read of its property and bound to
        /// whatever context existed at that moment. One fetched before Initialize keeps the null
        /// context.
        /// </summary>
        private MyMoonboardRepository myMoonboardRepository;
        private HoldsetRepository holdsetRepository;
        private MoveRepository moveRepository;
        private ProblemRepository problemRepository;
        private MyProblemRepository myProblemRepository;
        private GradeRepository gradeRepository;
        private LocationRepository locationRepository;
        private SettingsRepository settingsRepository;
        private HoldsetupRepository holdsetupRepository;
        private ClimberRepository climberRepository;
        private MyListRepository myListRepository;
        private LogbookRepository logbookRepository;
        private ContactRepository contactRepository;
        private ShareItemRepository shareItemRepository;
        private MoonTimerRepository moonTimerRepository;
        private MoonTimerSettingsRepository moonTimerSettingsRepository;
        private TimerSetRepository timerSetRepository;
        private HoldRepository holdRepository;
        private AssessmentRepository assessmentRepository;
        /// <summary>
        /// Assigned only in Initialize and exposed through Context.
        /// </summary>
        private AppDataContext context;
        /// <summary>
        /// Makes a repeated Dispose a no-op.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Created lazily by Instance and kept for the life of the process.
        /// </summary>
        private static Workunit instance = null;
        /// <summary>
        /// Lock object used only while the single instance is being created.
        /// </summary>
        private static readonly object syncRoot = new object();

        public static Workunit Instance
        {
            get
            {
                // Support multithreaded applications through
                // 'Double Checked Locking' pattern which (once
                // the instance exists) avoids locking each
                // time the method is invoked
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        // The second check inside the lock stops two threads that both saw null
                        // from each creating an instance.
                        if (instance == null)
                        {
                            instance = new Workunit();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Builds a new, uncached generic repository over the shared context on every call, for
        /// entity types without a dedicated repository.
        /// </summary>
        public BaseRepository<T> BaseRepository<T>() where T : class, new()
        {
            return new BaseRepository<T>(Context);
        }

        /// <summary>
        /// Like the other repository properties here, it builds the repository on the first read
        /// and returns the cached object afterwards.
        /// </summary>
        public AssessmentRepository AssessmentRepository
        {
            get
            {
                if (this.assessmentRepository == null)
                {
                    this.assessmentRepository = new AssessmentRepository(Context);
                }

                return this.assessmentRepository;
            }
        }
        public HoldRepository HoldRepository
        {
            get
            {
                if (this.holdRepository == null)
                {
                    this.holdRepository = new HoldRepository(Context);
                }

                return this.holdRepository;
            }
        }
        public TimerSetRepository TimerSetRepository
        {
            get
            {
                if (this.timerSetRepository == null)
                {
                    this.timerSetRepository = new TimerSetRepository(Context);
                }

                return this.timerSetRepository;
            }
        }
        public MoonTimerRepository MoonTimerRepository
        {
            get
            {
                if (this.moonTimerRepository == null)
                {
                    this.moonTimerRepository = new MoonTimerRepository(Context);
                }

                return this.moonTimerRepository;
            }
        }
        public MoonTimerSettingsRepository MoonTimerSettingsRepository
        {
            get
            {
                if (this.moonTimerSettingsRepository == null)
                {
                    this.moonTimerSettingsRepository = new MoonTimerSettingsRepository(Context);
                }

                return this.moonTimerSettingsRepository;
            }
        }
        public ShareItemRepository ShareItemRepository
        {
            get
            {
                if (this.shareItemRepository == null)
                {
                    this.shareItemRepository = new ShareItemRepository(Context);
                }

                return this.shareItemRepository;
            }
        }
        public ContactRepository ContactRepository
        {
            get
            {
                if (this.contactRepository == null)
                {
                    this.contactRepository = new ContactRepository(Context);
                }

                return this.contactRepository;
            }
        }
        public LogbookRepository LogbookRepository
        {
            get
            {
                if (this.logbookRepository == null)
                {
                    this.logbookRepository = new LogbookRepository(Context);
                }

                return this.logbookRepository;
            }
        }
        public MyListRepository MyListRepository
        {
            get
            {
                if (this.myListRepository == null)
                {
                    this.myListRepository = new MyListRepository(Context);
                }

                return this.myListRepository;
            }
        }
        public SettingsRepository SettingsRepository
        {
            get
            {
                if (this.settingsRepository == null)
                {
                    this.settingsRepository = new SettingsRepository(Context);
                }

                return this.settingsRepository;
            }
        }

        public ClimberRepository ClimberRepository
        {
            get
            {
                if (this.climberRepository == null)
                {
                    this.climberRepository = new ClimberRepository(Context);
                }

                return this.climberRepository;
            }
        }

        public LocationRepository LocationRepository
        {
            get
            {
                if (this.locationRepository == null)
                {
                    this.locationRepository = new LocationRepository(Context);
                }

                return this.locationRepository;
            }
        }

        public MyProblemRepository MyProblemRepository
        {
            get
            {
                if (this.myProblemRepository == null)
                {
                    this.myProblemRepository = new MyProblemRepository(Context);
                }

                return this.myProblemRepository;
            }
        }

        public ProblemRepository ProblemRepository
        {
            get
            {
                if (this.problemRepository == null)
                {
                    this.problemRepository = new ProblemRepository(Context);
                }

                return this.problemRepository;
            }
        }

        /// <summary>
        /// Gets the move repository.
        /// </summary>
        /// <value>
        /// The move repository.
        /// </value>
        public MoveRepository MoveRepository
        {
            get
            {
                if (this.moveRepository == null)
                {
                    this.moveRepository = new MoveRepository(Context);
                }

                return this.moveRepository;
            }
        }

        /// <summary>
        /// Gets the my moonboard repository.
        /// </summary>
        /// <value>
        /// The my moonboard repository.
        /// </value>
        public MyMoonboardRepository MyMoonboardRepository
        {
            get
            {
                if (this.myMoonboardRepository == null)
                {
                    this.myMoonboardRepository = new MyMoonboardRepository(Context);
                }

                return this.myMoonboardRepository;
            }
        }

        /// <summary>
        /// Gets the hold set repository.
        /// </summary>
        /// <value>
        /// The hold set repository.
        /// </value>
        public HoldsetRepository HoldsetRepository
        {
            get
            {
                if (this.holdsetRepository == null)
                {
                    this.holdsetRepository = new HoldsetRepository(Context);
                }

                return this.holdsetRepository;
            }
        }

        /// <summary>
        /// Gets the hold set setup repository.
        /// </summary>
        /// <value>
        /// The hold set setup repository.
        /// </value>
        public HoldsetupRepository HoldsetupRepository
        {
            get
            {
                if (this.holdsetupRepository == null)
                {
                    this.holdsetupRepository = new HoldsetupRepository(Context);
                }

                return this.holdsetupRepository;
            }
        }

        public GradeRepository GradeRepository
        {
            get
            {
                if (this.gradeRepository == null)
                {
                    this.gradeRepository = new GradeRepository(Context);
                }

                return this.gradeRepository;
            }
        }

        /// <summary>
        /// Null until Initialize runs; after Dispose it still refers to the closed connection.
        /// </summary>
        public AppDataContext Context
        {
            get
            {
                return this.context;
            }
        }

        /// <summary>
        /// Folder for the database file. It must be set before Initialize, since Path.Combine
        /// throws on null.
        /// </summary>
        public string DatabasePath { get; set; }
        /// <summary>
        /// Folder joined with the fixed file name; for example, DatabasePath "/data" gives
        /// "/data/moon.db" on a Unix-style path.
        /// </summary>
        public string DatabaseFullPath { get; private set; }

        /// <summary>
        /// Does no work; the connection is opened later by Initialize.
        /// </summary>
        public Workunit()
        {
        }

        /// <summary>
        /// Opens the database file and brings the schema and grade data up to date. Repositories
        /// already cached keep the context they were built with.
        /// </summary>
        public void Initialize()
        {
            DatabaseFullPath = System.IO.Path.Combine(DatabasePath, SQLITE_DATABASENAME);
            this.context = new AppDataContext(DatabaseFullPath);

            // Must follow opening the connection, since CreateDb works through Context and
            // GradeRepository.
            CreateDb();
        }

        /// <summary>
        /// CreateTable runs for every entity type on each start. In sqlite-net it creates missing
        /// tables and adds new columns to existing ones, so repeating the calls is harmless.
        /// </summary>
        private void CreateDb()
        {
            Context.CreateTable<MyMoonboard>();
            Context.CreateTable<HoldSetup>();
            Context.CreateTable<HoldSet>();
            Context.CreateTable<Hold>();
            Context.CreateTable<HoldsetToHoldSetup>();
            Context.CreateTable<HoldsetToMyMoonBoard>();
            Context.CreateTable<Problem>();
            Context.CreateTable<ProblemToHoldSet>();
            Context.CreateTable<ProblemToTimerSet>();
            Context.CreateTable<Move>();
            Context.CreateTable<Grade>();
            Context.CreateTable<Location>();
            Context.CreateTable<Settings>();
            Context.CreateTable<Climber>();
            Context.CreateTable<MyList>();
            Context.CreateTable<MyListToProblem>();
            Context.CreateTable<LogbookEntry>();
            Context.CreateTable<MoonBoardUser>();
            Context.CreateTable<ProblemFilter>();
            Context.CreateTable<ShareItem>();
            Context.CreateTable<MoonTimer>();
            Context.CreateTable<MoonTimerSettings>();
            Context.CreateTable<TimerSet>();
            Context.CreateTable<MoonBoardConfiguration>();
            Context.CreateTable<MoonBoardConfigurationHoldSetups>();
            Context.CreateTable<Country>();
            Context.CreateTable<Assessment>();
            Context.CreateTable<AssessmentProblem>();
            Context.CreateTable<MyProblem>();
            Context.CreateTable<MyProblemToHoldSet>();
            Context.CreateTable<MyProblemMove>();



            // Grades are seeded when no grade row has a non-empty VGrade, which covers the empty
            // table on first start.
            if (GradeRepository.GetAsList<Grade>(it => it.VGrade != "").Count == 0)
            {
                ReCreateGrades();
            }
            else
            {
                // Handling old stuff
                var assessmentOnlyGrade = GradeRepository.FindBySql("select * from grade where Description = '9B+' limit 1");
                // When no 9B+ row is found, the whole grade table is replaced, so an older list
                // without the assessment-only grades gets the full set.
                if (assessmentOnlyGrade.IsNull())
                    ReCreateGrades();
            }
        }

        private bool TableExists(string tableName)
        {
            return Context.GetTableInfo(tableName).Any();
        }

        /// <summary>
        /// Deletes every grade, then inserts 23 rows whose Order runs 0 to 22 in list position. The
        /// six from 8C to 9B+ are flagged AssessmentOnly, and the last three have no VGrade.
        /// Several grades share a V grade; for example, 6A and 6A+ both map to V3. The final 9B+
        /// row is the one CreateDb looks for.
        /// </summary>
        private void ReCreateGrades()
        {
            GradeRepository.Context.DeleteAll<Grade>();
            GradeRepository.Insert(new Grade { Description = "5+", VGrade = "V2", Order = 0 });
            GradeRepository.Insert(new Grade { Description = "6A", VGrade = "V3", Order = 1 });
            GradeRepository.Insert(new Grade { Description = "6A+", VGrade = "V3", Order = 2 });
            GradeRepository.Insert(new Grade { Description = "6B", VGrade = "V4", Order = 3 });
            GradeRepository.Insert(new Grade { Description = "6B+", VGrade = "V4", Order = 4 });
            GradeRepository.Insert(new Grade { Description = "6C", VGrade = "V5", Order = 5 });
            GradeRepository.Insert(new Grade { Description = "6C+", VGrade = "V5", Order = 6 });
            GradeRepository.Insert(new Grade { Description = "7A", VGrade = "V6", Order = 7 });
            GradeRepository.Insert(new Grade { Description = "7A+", VGrade = "V7", Order = 8 });
            GradeRepository.Insert(new Grade { Description = "7B", VGrade = "V8", Order = 9 });
            GradeRepository.Insert(new Grade { Description = "7B+", VGrade = "V8", Order = 10 });
            GradeRepository.Insert(new Grade { Description = "7C", VGrade = "V9", Order = 11 });
            GradeRepository.Insert(new Grade { Description = "7C+", VGrade = "V10", Order = 12 });
            GradeRepository.Insert(new Grade { Description = "8A", VGrade = "V11", Order = 13 });
            GradeRepository.Insert(new Grade { Description = "8A+", VGrade = "V12", Order = 14 });
            GradeRepository.Insert(new Grade { Description = "8B", VGrade = "V13", Order = 15 });
            GradeRepository.Insert(new Grade { Description = "8B+", VGrade = "V14", Order = 16 });
            GradeRepository.Insert(new Grade { Description = "8C", VGrade = "V15", Order = 17, AssessmentOnly = true });
            GradeRepository.Insert(new Grade { Description = "8C+", VGrade = "V16", Order = 18, AssessmentOnly = true });
            GradeRepository.Insert(new Grade { Description = "9A", VGrade = "V17", Order = 19, AssessmentOnly = true });
            GradeRepository.Insert(new Grade { Description = "9A+", Order = 20, AssessmentOnly = true });
            GradeRepository.Insert(new Grade { Description = "9B", Order = 21, AssessmentOnly = true });
            GradeRepository.Insert(new Grade { Description = "9B+", Order = 22, AssessmentOnly = true });
        }

        #region IDisposable Support

        /// <summary>
        /// Only a call with disposing true closes the connection. The disposed flag is set either
        /// way, so a second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Expects Initialize to have run, since context is used without a null check.
                    // Afterwards every repository from this object holds a closed connection.
                    context.Close();
                    context.Dispose();
                }
            }
            this.disposed = true;
        }

        /// <summary>
        /// The object stays reachable through Instance after this, holding the closed connection.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support

        /// <summary>
        /// File name joined to DatabasePath in Initialize.
        /// </summary>
        private const string SQLITE_DATABASENAME = "moon.db";
    }
}
