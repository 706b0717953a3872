using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxdeTia.Data;
using IxdeTia.Data.Entities;
using IxdeTia.DataViews;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxdeTia.Tests
{
    public class DataLayerTests
    {
        /// <summary>A Workunit on a new folder, set as the app's, as MainActivity does before App starts.</summary>
        internal static Workunit NewWorkunit()
        {
            var folder = Path.Combine(Path.GetTempPath(), "ixdetia-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var workunit = new Workunit { DatabasePath = folder };
            workunit.Initialize();
            App.Workunit = workunit;
            App.Holdsetups = null;
            return workunit;
        }

        [Fact]
        public void InitializeCreatesEveryTableAndSeedsTheGrades()
        {
            var workunit = NewWorkunit();

            foreach (var table in new[] { "MyMoonboard", "HoldSetup", "HoldSet", "Hold", "Problem", "ProblemToHoldSet", "Move",
                "Settings", "Climber", "MyList", "MyListToProblem", "LogbookEntry", "MoonBoardUser", "ProblemFilter", "ShareItem",
                "MoonTimer", "MoonTimerSettings", "TimerSet", "ProblemToTimerSet", "MyProblem", "MyProblemMove", "MyProblemToHoldSet" })
                Assert.NotEmpty(workunit.Context.GetTableInfo(table));

            var grades = workunit.GradeRepository.GetAsList<short>(orderBy: g => g.Order);
            Assert.Equal(23, grades.Count);
            Assert.Equal(("5+", "V2"), (grades[0].Description, grades[0].VGrade));
            Assert.Equal("9B+", grades[22].Description);
            Assert.True(grades.Where(g => g.Order >= 17).All(g => g.AssessmentOnly));
        }

        [Fact]
        public void ProblemWithMovesIsSavedAndReadBack()
        {
            var workunit = NewWorkunit();
            var setup = new HoldSetup { ApiId = 15, Description = "Wall 2016", Image = "wall2016" };
            workunit.HoldsetupRepository.Insert(setup);
            var set = new HoldSet { ApiId = 4, Description = "Hold set A", Color = "White" };
            workunit.HoldsetRepository.Insert(set);
            workunit.Context.Insert(new HoldsetToHoldSetup { HoldSetupId = setup.Id, HoldSetId = set.Id });

            var view = new ProblemView
            {
                ApiId = 901,
                Name = "first light",
                Grade = "6B+",
                Setby = "setter",
                SetbyId = "u1",
                IsBenchmark = true,
                Holdsetup = new HoldsetupView { Description = "Wall 2016" },
                Holdsets = new List<HoldsetView> { new HoldsetView { ApiId = 4 } },
                Moves = new List<MoveView>
                {
                    new MoveView { Description = "A5", IsStart = true },
                    new MoveView { Description = "F9" },
                    new MoveView { Description = "K18", IsEnd = true }
                }
            };
            workunit.ProblemRepository.SaveFromView(view);

            var stored = workunit.ProblemRepository.Find(901);
            Assert.Equal(setup.Id, stored.SetupId);
            var readBack = ProblemView.FromEntity(stored, includeLogbook: false);
            readBack.GetMoves();

            Assert.Equal(("FIRST LIGHT", "6B+", true), (readBack.Name, readBack.Grade, readBack.IsBenchmark));
            Assert.Equal(new[] { "A5", "F9", "K18" }, readBack.Moves.Select(m => m.Description).OrderBy(d => d));
            Assert.True(readBack.Moves.Single(m => m.Description == "A5").IsStart);
            Assert.True(readBack.Moves.Single(m => m.Description == "K18").IsEnd);
            Assert.Single(workunit.HoldsetRepository.GetHoldsetsForProblem(stored.Id));
        }
    }
}
