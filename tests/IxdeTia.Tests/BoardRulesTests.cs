/*
 * Checks the Moonboard rules against the shared test database. The rules covered are how a
 * problem's moves become the LED string and how add mode takes up a new problem. The tests also
 * cover case-insensitive duplicate names and the conversion of V grades to Font grades on save.
 * Each test reads TestData.Workunit first, so the database exists and is the app's before any
 * board data is read.
 */
using System.Collections.Generic;
using System.Linq;
using IxdeTia.DataViews;
using IxdeTia.Moonboard;
using Xunit;

namespace IxdeTia.Tests
{
    public class BoardRulesTests
    {
        [Fact]
        public void MovesBecomeTheWallsLedStringStartsFirst()
        {
            // Reading Workunit creates the shared database and sets it as the app's before
            // App.MyMoonboard is read.
            _ = TestData.Workunit;
            Assert.NotNull(App.MyMoonboard.Holdsetup);
            // The moves are given out of order, but the result puts the start first and the end
            // last.
            var problem = new ProblemView
            {
                Moves = new List<MoveView>
                {
                    new MoveView { Description = "F9" },
                    new MoveView { Description = "K18", IsEnd = true },
                    new MoveView { Description = "A5", IsStart = true },
                    new MoveView { Description = "B18" }
                }
            };

            // A1 is LED 0 and the columns snake up and down, 18 LEDs each; BaseViewModel.SendMoves
            // sends these joined by commas between "l#" and "#".
            Assert.Equal(new[] { "S4", "P99", "P18", "E197" }, App.MoonboardSystem.ProblemMovesTolist(problem));
        }

        [Fact]
        public void AProblemTakenUpInAddModeKeepsTheHoldsItSharesWithTheLitOne()
        {
            _ = TestData.Workunit;
            var board = new MoonboardSystem { Locations = new Locations(App.MyMoonboard.Locations), Mode = MoonboardSystem.SystemMode.Add };
            // Gives the board a size of 650 × 1000 before problems are taken up.
            board.SetBoardDimensions(650, 1000);
            ProblemView Problem(params string[] holds) => new ProblemView { Name = "drawn", Moves = holds.Select(it => new MoveView { Description = it }).ToList() };

            board.NewProblem = Problem("F9", "B18");
            var next = Problem("F9", "K18");
            // The second problem is taken up while F9 is lit from the first. It keeps exactly its
            // own two holds, and the board counts two moves.
            board.NewProblem = next;

            Assert.Equal(new[] { "F9", "K18" }, next.Moves.Select(it => it.Description));
            Assert.Equal(2, board.TotalMoves);
        }

        [Fact]
        public void ANameTakenOnTheSameBoardIsADuplicate()
        {
            // The name is stored in lower case. The lookup below uses another case and still finds
            // it.
            TestData.AddProblem(801, "taken name", "7A");
            var same = new ProblemView { Name = "Taken Name", Moves = new List<MoveView>() };
            Assert.Equal(ProblemView.DuplicateType.Name, same.IsDuplicate.Value);
            var other = new ProblemView { Name = "free name", Moves = new List<MoveView>() };
            Assert.Equal(ProblemView.DuplicateType.None, other.IsDuplicate.Value);
        }

        [Fact]
        public void VGradesAreStoredAsFontGrades()
        {
            TestData.AddProblem(802, "graded in v", "6C");
            var view = ProblemView.FromEntity(TestData.Workunit.ProblemRepository.Find(802), includeLogbook: false);
            // After a V grade is set, Update stores the Font equivalent: V8 is saved as 7B+.
            view.Grade = "V8";
            view.Update();

            Assert.Equal("7B+", TestData.Workunit.ProblemRepository.Find(802).Grade);
            // The reverse conversion: 6C+ gives V5.
            Assert.Equal("V5", GradeView.FontGradeToVGrade("6C+"));
        }
    }
}
