/*
 * Checks the shared TestData database: that Initialize creates the tables and seeds the grades,
 * that a problem saved with its moves reads back the same, and that choosing a timer sound while
 * silent clears the silence.
 */
using System;
using System.Linq;
using IxdeTia.DataViews;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxdeTia.Tests
{
    public class DataLayerTests
    {
        [Fact]
        public void InitializeCreatesEveryTableAndSeedsTheGrades()
        {
            var workunit = TestData.Workunit;

            // GetTableInfo returns the table's columns, so a non-empty result means the table was
            // created.
            foreach (var table in new[] { "MyMoonboard", "HoldSetup", "HoldSet", "Hold", "Problem", "ProblemToHoldSet", "Move",
                "Settings", "Climber", "MyList", "MyListToProblem", "LogbookEntry", "MoonBoardUser", "ProblemFilter", "ShareItem",
                "MoonTimer", "MoonTimerSettings", "TimerSet", "ProblemToTimerSet", "MyProblem", "MyProblemMove", "MyProblemToHoldSet" })
                Assert.NotEmpty(workunit.Context.GetTableInfo(table));

            // Grades are read in seeded order: 23 of them, 5+ (V2) first and 9B+ last, and every
            // one from Order 17 up is assessment-only.
            var grades = workunit.GradeRepository.GetAsList<short>(orderBy: g => g.Order);
            Assert.Equal(23, grades.Count);
            Assert.Equal(("5+", "V2"), (grades[0].Description, grades[0].VGrade));
            Assert.Equal("9B+", grades[22].Description);
            Assert.True(grades.Where(g => g.Order >= 17).All(g => g.AssessmentOnly));
        }

        [Fact]
        public void ProblemWithMovesIsSavedAndReadBack()
        {
            var workunit = TestData.Workunit;
            TestData.AddProblem(901, "first light", "6B+", true,
                new MoveView { Description = "A5", IsStart = true },
                new MoveView { Description = "F9" },
                new MoveView { Description = "K18", IsEnd = true });

            var stored = workunit.ProblemRepository.Find(901);
            Assert.Equal(TestData.Setup.Id, stored.SetupId);
            // GetMoves must be called before Moves is read back.
            var readBack = ProblemView.FromEntity(stored, includeLogbook: false);
            readBack.GetMoves();

            // The name is stored in upper case.
            Assert.Equal(("FIRST LIGHT", "6B+", true), (readBack.Name, readBack.Grade, readBack.IsBenchmark));
            // Moves are sorted because the order they are read in is not asserted.
            Assert.Equal(new[] { "A5", "F9", "K18" }, readBack.Moves.Select(m => m.Description).OrderBy(d => d));
            Assert.True(readBack.Moves.Single(m => m.Description == "A5").IsStart);
            Assert.True(readBack.Moves.Single(m => m.Description == "K18").IsEnd);
            // The problem links to the single hold set given, set A with ApiId 4.
            Assert.Single(workunit.HoldsetRepository.GetHoldsetsForProblem(stored.Id));
        }

        [Fact]
        public void ATimerSoundChosenWhileSilentIsStoredWithoutTheSilence()
        {
            _ = TestData.Workunit;
            // Each settings view is built only for its effect; a new view then reads what was
            // stored, and NoSounds must come back false.
            new MoonTimerSettingsView { NoSounds = true, EnableVoice = true };
            Assert.False(new MoonTimerSettingsView().NoSounds);
            new MoonTimerSettingsView { NoSounds = true, EnableBeeps = true };
            Assert.False(new MoonTimerSettingsView().NoSounds);
        }
    }
}
