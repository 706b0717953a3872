/*
 * Drives the Moonboard wall and board view in the Android host. The tests light a problem on a
 * simulated wall, from the problem list or straight over Bluetooth, and wait for the exact LED
 * message to be recorded. They also send touch gestures to a laid-out MoonboardDrawView to check
 * flings, swipes and create-mode taps. Board and Touch are shared by the gesture tests, and both
 * build their board from the same seven-hold Locations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Bluetooth;
using Android.Graphics;
using Android.OS;
using Android.Views;
using IxdeTia.DataViews;
using IxdeTia.Drawing;
using IxdeTia.Moonboard;
using IxdeTia.Shared;
using Xunit;
using static IxdeTia.Moonboard.MoonboardSystem;

namespace IxdeTia.Droid.Tests
{
    public class WallTests
    {
        /// <summary>
        /// The tests use A5 as the start hold and K18 as the end hold.
        /// </summary>
        static readonly string[] Holds = { "A5", "F9", "C10", "E12", "H14", "B18", "K18" };

        /// <summary>
        /// Each location carries only its description; nothing else is set here.
        /// </summary>
        static Locations BoardLocations() => new Locations(Holds.Select(it => new LocationView { Description = it }));

        [Fact]
        public void AProblemChosenFromTheListLightsOnTheWall()
        {
            var host = AndroidHost.Host;
            // Returning to the root first makes the commands start from the same page, whatever an
            // earlier test left open.
            AndroidHost.Run(() => ((Xamarin.Forms.FlyoutPage)Xamarin.Forms.Application.Current.MainPage).Detail.Navigation.PopToRootAsync());
            // Each command runs in its own host call. The two "answer accept" commands answer two
            // separate prompts.
            foreach (var command in new[] { "tap START CLIMBING!", "wait 1", "row LstVwProblems 0", "tap LightsOn", "answer accept", "wait 0.5", "answer accept" })
                AndroidHost.Run(() => host.Execute(command));
            // The list is read under a lock on itself while the wait polls. The test passes once
            // the wall has recorded exactly this message.
            AndroidHost.WaitFor(() => { lock (SimulatedWall.Messages) return SimulatedWall.Messages.Contains("l#S4,P99,E197#"); });
        }

        [Fact]
        public void AProblemLightsTheWallOverBluetoothIn20CharacterPieces()
        {
            var bluetooth = AndroidHost.Run(() =>
            {
                App.Settings.BluetoothTimeout = 1;
                App.BluetoothSystem.Connect();
                // Android asks for the location permission first; the user grants it.
                AndroidHost.Activity.AnswerPermissionRequest(AndroidHost.Activity.PendingPermissionRequests.Keys.Single(), true);
                return App.BluetoothSystem;
            });
            // App.BluetoothSystem must be the Bluetooth class itself for this test to exercise its
            // writes.
            Assert.IsType<Bluetooth>(bluetooth);
            // The connection completes later, so the test waits on IsConnected before sending.
            AndroidHost.WaitFor(() => bluetooth.IsConnected);

            AndroidHost.Run(() =>
            {
                App.MoonboardSystem.Locations = BoardLocations();
                var problem = new ProblemView
                {
                    Moves = Holds.Select(it => new MoveView { Description = it, IsStart = it == "A5", IsEnd = it == "K18" }).ToList()
                };
                // As BaseViewModel.SendMoves sends the current problem.
                bluetooth.SendData("l#" + string.Join(",", App.MoonboardSystem.ProblemMovesTolist(problem)) + "#");
            });

            // 31 characters: the wall takes at most 20 bytes a write, so it has them whole only
            // when they came in pieces.
            const string message = "l#S4,P99,P83,P45,P18,P130,E197#";
            // The start comes first and the end last, with the other five holds between them. For
            // example, H14 is column H, the eighth column, counted downward: 7 × 18 + (18 − 14) =
            // 130.
            AndroidHost.WaitFor(() => { lock (SimulatedWall.Messages) return SimulatedWall.Messages.Contains(message); });
        }

        /// <summary>
        /// Builds a board view in the given mode over the seven test holds. It has a 1000 × 1500
        /// bitmap and layout, so it has a real size before any touch reaches it.
        /// </summary>
        static MoonboardDrawView Board(SystemMode mode, MoonboardSystem system)
        {
            system.Mode = mode;
            system.Locations = BoardLocations();
            var board = new MoonboardDrawView(AndroidHost.Activity) { MoonboardSystem = system };
            board.SetImageBitmap(Bitmap.CreateBitmap(1000, 1500, Bitmap.Config.Argb8888));
            board.Layout(0, 0, 1000, 1500);
            return board;
        }

        /// <summary>
        /// Sends a down event, then an up event, with timestamps 0 and milliseconds. The two points
        /// and that duration make the gesture.
        /// </summary>
        static void Touch(View view, float x1, float y1, float x2, float y2, long milliseconds)
        {
            view.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, x1, y1, 0));
            view.DispatchTouchEvent(MotionEvent.Obtain(0, milliseconds, MotionEventActions.Up, x2, y2, 0));
        }

        [Fact]
        public void AFlingOnTheBoardChangesTheProblemOrSwipesUp()
        {
            var changes = AndroidHost.Run(() =>
            {
                var system = new MoonboardSystem();
                var requests = new List<object>();
                system.DidRequestToChangeProblem += (s, e) => requests.Add(e);
                EventHandler up = (s, e) => requests.Add("up");
                MoonboardSystem.DidRequestSwipeUp += up;
                var board = Board(SystemMode.View, system);
                // A right-to-left fling asks for the previous problem. The next line, going left
                // to right, asks for the next one.
                Touch(board, 800, 700, 200, 720, 100);
                Touch(board, 200, 700, 800, 680, 100);
                // A mostly vertical move, 800 px upward, raises the swipe-up event.
                Touch(board, 500, 1200, 510, 400, 100);
                // Too short and slow to be a fling: nothing.
                Touch(board, 500, 700, 520, 700, 2000);
                // DidRequestSwipeUp is static, so the handler is removed before returning.
                // Otherwise it would stay attached, holding this list, during later tests.
                MoonboardSystem.DidRequestSwipeUp -= up;
                return requests;
            });
            Assert.Equal(new object[] { ChangeProblemRequest.Previous, ChangeProblemRequest.Next, "up" }, changes);
        }

        [Fact]
        public void TappingHoldsInCreateModeTurnsThemOnChangesStartsToMovesAndOff()
        {
            AndroidHost.Run(() =>
            {
                var system = new MoonboardSystem();
                var board = Board(SystemMode.Add, system);
                var start = system.Locations.Single(it => it.Name == "A5");
                var end = system.Locations.Single(it => it.Name == "K18");
                // A5 has to begin as a start hold for the tap cycle below.
                Assert.Equal(MoveType.Start, start.Type);

                // Each tap is a 50 ms touch in place. The start hold goes on, then becomes a lit
                // problem move, then goes off and back to a start hold.
                Touch(board, start.X, start.Y, start.X, start.Y, 50);
                Assert.True(start.Led.SwitchedOn);
                Touch(board, start.X, start.Y, start.X, start.Y, 50);
                Assert.Equal((true, MoveType.Problem), (start.Led.SwitchedOn, start.Type));
                Touch(board, start.X, start.Y, start.X, start.Y, 50);
                Assert.Equal((false, MoveType.Start), (start.Led.SwitchedOn, start.Type));

                // The end hold only toggles here: on, then off.
                Touch(board, end.X, end.Y, end.X, end.Y, 50);
                Assert.True(end.Led.SwitchedOn);
                Touch(board, end.X, end.Y, end.X, end.Y, 50);
                Assert.False(end.Led.SwitchedOn);
            });
        }
    }
}
