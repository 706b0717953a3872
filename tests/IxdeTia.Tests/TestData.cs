using System;
using System.Collections.Generic;
using System.IO;
using IxdeTia.Data;
using IxdeTia.Data.Entities;
using IxdeTia.DataViews;

namespace IxdeTia.Tests
{
    /// <summary>
    /// One database for the test run, set as the app's before anything reads it, as MainActivity
    /// does: a hold setup with two hold sets and one configuration, chosen for the user's board.
    /// The app caches its board and settings statically, so every test shares this database.
    /// </summary>
    internal static class TestData
    {
        static Workunit workunit;

        internal static HoldSetup Setup { get; private set; }

        internal static Workunit Workunit
        {
            get
            {
                if (workunit == null)
                {
                    var folder = Path.Combine(Path.GetTempPath(), "ixdetia-tests", Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(folder);
                    workunit = new Workunit { DatabasePath = folder };
                    workunit.Initialize();
                    App.Workunit = workunit;

                    Setup = AddBoard(workunit);
                }
                return workunit;
            }
        }

        /// <summary>
        /// The user's board: a hold setup with two hold sets and one configuration, chosen for
        /// the user's board, and a few holds of set A, where the board has them.
        /// </summary>
        internal static HoldSetup AddBoard(Workunit workunit)
        {
            var setup = new HoldSetup { ApiId = 15, Description = "Wall 2016", Image = "wall2016", HoldLayoutId = 1 };
            workunit.HoldsetupRepository.Insert(setup);
            var board = new MyMoonboard { HoldsetupId = setup.Id, MoonBoardConfigurationId = 1, LedIsHollow = true };
            workunit.MyMoonboardRepository.Insert(board);
            workunit.Context.Insert(new MoonBoardConfiguration { Id = 1, Description = "40 degrees" });
            workunit.Context.Insert(new MoonBoardConfigurationHoldSetups { MoonBoardConfigurationId = 1, HoldSetupId = setup.Id });
            foreach (var (apiId, name) in new[] { (4, "Hold set A"), (5, "Hold set B") })
            {
                var set = new HoldSet { ApiId = apiId, Description = name, Color = "White" };
                workunit.HoldsetRepository.Insert(set);
                workunit.Context.Insert(new HoldsetToHoldSetup { HoldSetupId = setup.Id, HoldSetId = set.Id });
            }
            workunit.MyMoonboardRepository.AddHoldsets(workunit.HoldsetRepository.GetAll().ConvertAll(it => it.Id), board.Id);
            // A few holds of set A, where the board has them.
            foreach (var (number, place) in new[] { ("1", "A5"), ("2", "F9"), ("3", "K18"), ("4", "B18") })
            {
                var hold = new Hold { Number = number, HoldsetId = workunit.HoldsetRepository.GetAll()[0].Id };
                workunit.HoldRepository.Insert(hold);
                workunit.LocationRepository.Insert(new Location { Description = place, HoldId = hold.Id, HoldLayoutId = 1 });
            }
            return setup;
        }

        /// <summary>Stores a problem on hold set A the way the sync and the create page do.</summary>
        internal static void AddProblem(int apiId, string name, string grade, bool benchmark = false, params MoveView[] moves)
        {
            Workunit.ProblemRepository.SaveFromView(new ProblemView
            {
                ApiId = apiId,
                Name = name,
                Grade = grade,
                Setby = "setter",
                SetbyId = "u1",
                IsBenchmark = benchmark,
                Method = "Feet follow hands",
                MoonBoardConfigurationId = 1,
                Holdsetup = new HoldsetupView { Description = Setup.Description },
                Holdsets = new List<HoldsetView> { new HoldsetView { ApiId = 4 } },
                Moves = new List<MoveView>(moves)
            });
        }
    }
}
