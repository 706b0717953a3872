/*
 * Drives the on-screen board of LED holds. It positions every hold from the view size, colours and
 * lights the holds of the bound problem, and in Add mode turns LED switches into moves on that
 * problem. Setting NewProblem runs OnProblemChanged, which resets the lit holds before
 * CreateProblem lights the new ones. SetBoardDimensions or LayoutHasChanged compute the scale
 * ratio first; EnumerateLEDs then uses it to position Locations and hook each LED's events. The
 * LED handlers and the isChangingProblem flag tie the two paths together, so a reset does not
 * strip moves from the problem being loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using IxdeTia.Shared;
using IxdeTia.Shared.Extensions;
using Xamarin.Forms;

namespace IxdeTia.Moonboard
{
	public class MoonboardSystem : BindableObject
	{
		public enum ChangeProblemRequest
		{
			Previous,
			Next
		};

		public enum SystemMode
		{
			View,
			Add,
			Model,
			Highlight
		};

		/// <summary>
		/// Padding and hold pitch in pixels of the 650×1000 reference image; EnumerateLEDs
		/// multiplies each by ratio.
		/// </summary>
		const float IMAGEYOFFSETBOTTOM = 62f;
		const float IMAGEYOFFSETTOP = 86f;
		const float IMAGEXOFFSETRIGHT = 53f;
		const float IMAGEXOFFSETLEFT = 95f;
		const float SPACEBETWEENHOLDS = 50f;
		/// <summary>
		/// Scale from the reference image to the view. Only GetRatio writes it; SetBoardParams and
		/// EnumerateLEDs read this field rather than a return value.
		/// </summary>
		float ratio = 0f;

		/// <summary>
		/// The constructor sets this true; SetBoardDimensions does its one layout while it is set
		/// and then clears it.
		/// </summary>
		public bool RequiresLayout { get; set; }
		const int LEDSTROKEWIDTH = 2;
		const float LEDSIZE = 65f;
		/// <summary>
		/// Draw indices that GetLocationType classes as End; it checks this array before
		/// StartLocation.
		/// </summary>
		readonly int[] EndLocation = new int[] { 17, 18, 53, 54, 89, 90, 125, 126, 161, 162, 197 };
		readonly int[] StartLocation = new int[] {
			0, 1, 2, 3, 4, 5,
			30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41,
			66, 67, 68, 69, 70, 71, 72, 73, 74, 75, 76, 77,
			102, 103, 104, 105, 106, 107, 108, 109, 110, 111, 112, 113,
			138, 139, 140, 141, 142, 143, 144, 145, 146, 147, 148, 149,
			174, 175, 176, 177, 178, 179, 180, 181, 182, 183, 184, 185
		};

		/// <summary>
		/// OnProblemChanged runs after the new value is stored, so NewProblem already returns the
		/// new problem inside it.
		/// </summary>
		public static readonly BindableProperty NewProblemProperty = BindableProperty.Create(
			propertyName: "NewProblem",
			returnType: typeof(ProblemView),
			declaringType: typeof(MoonboardSystem),
			defaultValue: default(ProblemView),
			defaultBindingMode: BindingMode.TwoWay,
			propertyChanged: OnProblemChanged);

		public static readonly BindableProperty ModeProperty = BindableProperty.Create(
		   propertyName: nameof(Mode),
		   returnType: typeof(SystemMode),
		   declaringType: typeof(MoonboardSystem),
		   defaultValue: SystemMode.View,
		   defaultBindingMode: BindingMode.TwoWay);

		public static readonly BindableProperty DataProperty = BindableProperty.Create(
		   propertyName: nameof(Data),
		   returnType: typeof(string),
		   declaringType: typeof(MoonboardSystem),
		   defaultValue: default(string),
		   defaultBindingMode: BindingMode.TwoWay);

		public string Data
		{
			get
			{
				return (string)GetValue(DataProperty);
			}
			set
			{
				SetValue(DataProperty, value);
			}
		}

		public List<Location> ScrewOnFootHolds { get; set; }

		public SystemMode Mode
		{
			get
			{
				return (SystemMode)GetValue(ModeProperty);
			}
			set
			{
				SetValue(ModeProperty, value);
			}
		}

		public ProblemView NewProblem
		{
			get
			{
				return (ProblemView)GetValue(NewProblemProperty);
			}
			set
			{
				SetValue(NewProblemProperty, value);
			}
		}

		public event EventHandler ProblemChanged;
		public event EventHandler BoardHasReset;
		/// <summary>
		/// These static events are shared by every instance, so handlers stay attached across
		/// boards until they are removed.
		/// </summary>
		public static event EventHandler<MoveView> DidUpdateProblemMoves;
		public static event EventHandler<MoveView> DidRemoveProblemMove;
		public static event EventHandler<MoveView> DidUpdateProblemMoveColor;
		public event EventHandler DidEnumerateMoonBoard;
		public event EventHandler DidChangeHoldsetup;
		public event EventHandler ReloadMoonBoardBackdrop;
		public event EventHandler<ChangeProblemRequest> DidRequestToChangeProblem;
		public static event EventHandler DidRequestSwipeUp;
		public static event EventHandler DidRequestSwipeDown;

		public event EventHandler<string> CanShareProblem;
		public void ShareProblem(string e)
		{
			CanShareProblem?.Invoke(this, e);
		}

		public event EventHandler WillGenerateMoonBoardImage;
		/// <summary>
		/// ImageId is set before the event is raised, so handlers see the new holdsetup's image id;
		/// a null view keeps the previous id.
		/// </summary>
		public void GenerateMoonBoardImage(HoldsetupView view)
		{
			if (view.IsNotNull())
			{
				ImageId = view.UniqueHoldsetupImageId;
			}
			WillGenerateMoonBoardImage?.Invoke(this, EventArgs.Empty);
		}

		public bool HasGeneratedMoonBoard { get; set; }
		public bool DoesRenderExist { get; set; }
		public event EventHandler MaximumNumberOfMovesReached;
		public event EventHandler MaximumNumberOfStartMovesReached;
		public event EventHandler MaximumNumberOfEndMovesReached;
		public event EventHandler HoldsHaveRendered;
		public int MaximumMoves { get; private set; }
		public int MaximumStartMoves { get; private set; }
		public string ImageId { get; set; }
		public int MaximumEndMoves { get; private set; }
		public event EventHandler<Location> DidSelectHold;

		static void OnProblemChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var moonboard = (MoonboardSystem)bindable;

			var oldProblem = oldValue as ProblemView;
			var newProblem = newValue as ProblemView;

			// The reset runs only when holds exist. isChangingProblem stays true across it, so the
			// switch-off events it triggers do not remove moves from the problem now in
			// NewProblem.
			if (moonboard.Locations.IsNotNull())
			{
				moonboard.isChangingProblem = true;
				try
				{
					moonboard.ResetBoard();
				}
				finally
				{
					moonboard.isChangingProblem = false;
				}
			}

			// A named new problem is drawn. A change of MyList alone, including to or from null,
			// also reaches CreateProblem, which raises ProblemChanged even when the new problem is
			// null.
			if ((newProblem.IsNotNull() && newProblem.Name.IsNotEmpty()) || oldProblem?.MyList != newProblem?.MyList)
			{
				moonboard.CreateProblem();
			}
		}

		public MoonboardSystem()
		{
			// These limits are read only by the HasReached… properties; nothing in this class
			// blocks a further LED switch.
			MaximumStartMoves = 2;
			MaximumEndMoves = 2;
			MaximumMoves = 14;
			RequiresLayout = true;
			StartColor = Color.FromRgb(0, 255, 0);
			ProblemColor = Color.FromRgb(0, 0, 255);
			EndColor = Color.FromRgb(255, 0, 0);

			InitializeScrewOnFootHolds();
		}

		/// <summary>
		/// Sixteen screw-on foot holds, each keyed by a DrawIndex from the EnumerateLEDs sequence;
		/// UpdateLed gives them coordinates only while the app's UseFootHolds is on.
		/// </summary>
		void InitializeScrewOnFootHolds()
		{
			ScrewOnFootHolds = new List<Location>();

			AddFootLocation("A3", 2);
			AddFootLocation("A7", 6);

			AddFootLocation("B5", 31);
			AddFootLocation("B9", 27);

			AddFootLocation("C3", 38);
			AddFootLocation("C7", 42);

			AddFootLocation("D5", 67);
			AddFootLocation("D9", 63);

			AddFootLocation("G5", 112);
			AddFootLocation("G9", 116);

			AddFootLocation("H3", 141);
			AddFootLocation("H7", 137);

			AddFootLocation("I5", 148);
			AddFootLocation("I9", 152);

			AddFootLocation("J3", 177);
			AddFootLocation("J7", 173);
		}

		void AddFootLocation(string name, int index)
		{
			ScrewOnFootHolds.Add(new Location
			{
				Name = name,
				Direction = Shared.Direction.Center,
				Rotation = 0f,
				Type = MoveType.Foot,
				DrawIndex = index
			});
		}

		public void RaiseMaximumNumberOfMovesReached()
		{
			MaximumNumberOfMovesReached?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseMaximumNumberOfStartMovesReached()
		{
			MaximumNumberOfStartMovesReached?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseMaximumNumberOfEndMovesReached()
		{
			MaximumNumberOfEndMovesReached?.Invoke(this, EventArgs.Empty);
		}

		public void RequestChangeProblem(ChangeProblemRequest direction)
		{
			DidRequestToChangeProblem?.Invoke(this, direction);
		}

		public void RequestSwipeUp()
		{
			DidRequestSwipeUp?.Invoke(this, EventArgs.Empty);
		}

		public void RequestSwipeDown()
		{
			DidRequestSwipeDown?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Lights the holds whose Name matches a move Description. currentProblemLocations is kept
		/// as a deferred query over the captured names, so ResetBoard re-evaluates it against
		/// Locations later. Colours are set while the LED is normally still off after the reset, so
		/// Led_PixelDidChangeColor ignores them. Switching on last fires PixelDidSwitchOn, which in
		/// Add mode finds the existing move and only recolours it.
		/// </summary>
		void CreateProblem()
		{
			if (NewProblem.IsNotNull())
			{
				List<string> temp = NewProblem.Moves.Select(m => m.Description).ToList();
				if (Locations.IsNotNull())
				{
					currentProblemLocations = Locations.Where(it => temp.Contains(it.Name));
					currentProblemLocations.ForEach(l =>
					{
						// First takes the first move with that description, so a duplicated
						// description is coloured by its first move only.
						var move = NewProblem.Moves.First(it => it.Description == l.Name);
						if (move.IsStart)
						{
							l.Led.Color = StartColor;
						}
						else if (move.IsEnd)
						{
							l.Led.Color = EndColor;
						}
						else
						{
							l.Led.PixelLocation.Type = MoveType.Problem;
							l.Led.Color = ProblemColor;
						}

						l.Led.SwitchedOn = true;
					});
				}
			}

			ProblemChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// View mode clears only the holds CreateProblem lit, which is none before its first run;
		/// other modes clear every lit hold and need Locations set. BoardHasReset fires only when
		/// the selection is non-empty.
		/// </summary>
		public void ResetBoard()
		{
			var selections = Mode == SystemMode.View ? currentProblemLocations : Locations.Where(it => it.Led.SwitchedOn);
			if (selections.IsNotNullAndHasItems())
			{
				selections.ForEach(l =>
				{
					l.Led.SwitchedOn = false;
					// Start holds get their start type and colour back, since CreateProblem may
					// have made them problem holds.
					if (l.IsStart)
					{
						l.Type = MoveType.Start;
						l.Led.Color = StartColor;
					}
				});
				BoardHasReset?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Returns the reference image size scaled by the ratio, e.g. 0.8 gives 520×800. Through
		/// GetRatio it also overwrites the shared ratio field.
		/// </summary>
		public Size GetSize(float width, float height)
		{
			float ratio = GetRatio(width, height);
			float newWidth = DefaultMoonboardImageWidth * ratio;
			float newHeight = DefaultMoonboardImageHeight * ratio;
			return new Size(newWidth, newHeight);
		}

		/// <summary>
		/// The width ratio is width/650. The test compares width with 650 times that ratio, which
		/// equals width unless float rounding makes it smaller; when the test holds, the height
		/// ratio is used. E.g. 325×800 gives 0.5, then 0.8 is stored and returned.
		/// </summary>
		float GetRatio(float width, float height)
		{
			float widthRatio = width / DefaultMoonboardImageWidth;
			float widthFactor = DefaultMoonboardImageWidth * widthRatio;

			if (width <= widthFactor)
			{
				widthRatio = height / DefaultMoonboardImageHeight;
			}
			ratio = widthRatio;
			return ratio;
		}

		public int DefaultMoonboardImageWidth => 650;
		public int DefaultMoonboardImageHeight => 1000;
		public float LedSize { get; set; }
		public float SpaceBetweenHolds { get; private set; }
		List<MoveView> moves;
		Locations locations;
		public Locations Locations
		{
			get => locations;
			set => locations = value;
		}

		/// <summary>
		/// Created on first read, so it never returns null; it is a separate list from
		/// NewProblem.Moves.
		/// </summary>
		public List<MoveView> Moves
		{
			get
			{
				if (moves == null)
				{
					moves = new List<MoveView>();
				}
				return moves;
			}
		}
		public float Width { get; set; }
		public float Height { get; set; }
		public Color StartColor { get; set; }
		public Color ProblemColor { get; set; }
		public Color EndColor { get; set; }
		/// <summary>
		/// Deferred query set by CreateProblem; it is null until then.
		/// </summary>
		IEnumerable<Location> currentProblemLocations;
		/// <summary>
		/// True only while OnProblemChanged resets the board.
		/// </summary>
		bool isChangingProblem;

		/// <summary>
		/// These count lit holds by their Location Type, which UpdateLed sets from the draw index
		/// and CreateProblem may change to Problem; the HasReached… flags compare the counts with
		/// the limits using &gt;=.
		/// </summary>
		public int TotalMoves => Locations.Count(it => it.Led.SwitchedOn);

		public int TotalStartMoves => Locations.Count(it => it.Led.SwitchedOn && it.Type == MoveType.Start);

		public int TotalEndMoves => Locations.Count(it => it.Led.SwitchedOn && it.Type == MoveType.End);

		public bool HasReachedMaximumMoves => TotalMoves >= MaximumMoves;
		public bool HasReachedMaximumStartMoves => TotalStartMoves >= MaximumStartMoves;
		public bool HasReachedMaximumEndMoves => TotalEndMoves >= MaximumEndMoves;

		/// <summary>
		/// The ratio and sizes are stored even with no Locations, but LEDs are positioned only if
		/// Locations has items. RequiresLayout is cleared either way, so later positioning needs
		/// LayoutHasChanged or LoadSetup.
		/// </summary>
		public void SetBoardDimensions(int width, int height)
		{
			if (RequiresLayout)
			{
				SetBoardParams(width, height);
				if (Locations.IsNotNullAndHasItems())
				{
					EnumerateLEDs(width, height);
				}
				RequiresLayout = false;
			}
		}

		/// <summary>
		/// GetRatio is called for its side effect on the ratio field; e.g. a ratio of 0.8 gives
		/// LedSize 52.
		/// </summary>
		void SetBoardParams(int width, int height)
		{
			Width = width;
			Height = height;
			GetRatio(width, height);
			LedSize = LEDSIZE * ratio;
		}

		/// <summary>
		/// Repositions only; types, colours and LED handlers stay as the last full pass left them.
		/// </summary>
		public void LayoutHasChanged(int width, int height)
		{
			SetBoardParams(width, height);
			EnumerateLEDs(width, height, true);
		}

		/// <summary>
		/// Walks columns left to right from x = 95·ratio in steps of 50·ratio. Columns alternate
		/// bottom-up and top-down, so sequence snakes through the board, and each value is the
		/// DrawIndex that UpdateLed looks up. With ratio 1 on 650×1000, column 0 runs y = 938 down
		/// to 88 as indices 0–17, and column 1 runs y = 86 up to 936 as 18–35. The step must be
		/// positive, so the ratio must be non-zero.
		/// </summary>
		void EnumerateLEDs(float width, float height, bool onlyPosition = false)
		{
			float ratio = this.ratio;
			SpaceBetweenHolds = SPACEBETWEENHOLDS * ratio;
			float paddingLeft = IMAGEXOFFSETLEFT * ratio;

			float paddingBottom = IMAGEYOFFSETBOTTOM * ratio;
			float paddingTop = IMAGEYOFFSETTOP * ratio;
			int sequence = 0;
			int count = 0;

			for (float w = paddingLeft; w < width; w += SpaceBetweenHolds)
			{
				if ((count % 2) == 0)
				{
					for (float h = height - paddingBottom; h > paddingTop; h -= SpaceBetweenHolds)
					{
						UpdateLed(sequence, w, h, onlyPosition);
						sequence++;
					}
				}
				else
				{
					for (float h = paddingTop; h < height - paddingBottom; h += SpaceBetweenHolds)
					{
						UpdateLed(sequence, w, h, onlyPosition);
						sequence++;
					}
				}
				count++;
			}
			DidEnumerateMoonBoard?.Invoke(this, EventArgs.Empty);
		}

		void UpdateLed(int locationIndex, float x, float y, bool onlyPosition = false)
		{
			// Holds and foot holds are matched by DrawIndex. Foot holds are placed only while the
			// app's UseFootHolds is on, and an index with no location changes nothing else.
			var location = Locations?.FirstOrDefault(it =>
				it.IsNotNull() && it.DrawIndex == locationIndex);

			if (App.MyMoonboard.UseFootHolds)
			{
				var footHold = ScrewOnFootHolds?.FirstOrDefault(it =>
					it.DrawIndex == locationIndex);

				if (footHold.IsNotNull())
				{
					footHold.X = x;
					footHold.Y = y;
				}
			}


			if (location.IsNotNull())
			{
				location.X = x;
				location.Y = y;

				// A full pass attaches the LED handlers, detaching any earlier ones first;
				// position-only passes leave them alone.
				if (!onlyPosition)
				{
					// IsStart is set here but never cleared here, so a location keeps it if its
					// type later changes.
					location.Type = GetLocationType(locationIndex);
					if (location.Type == MoveType.Start)
					{
						location.IsStart = true;
					}

					location.Led.PixelDidSwitchOn -= Led_PixelDidSwitchOn;
					location.Led.PixelDidSwitchOff -= Led_PixelDidSwitchOff;
					location.Led.PixelDidChangeColor -= Led_PixelDidChangeColor;
					location.Led.PixelDidSwitchOn += Led_PixelDidSwitchOn;
					location.Led.PixelDidSwitchOff += Led_PixelDidSwitchOff;
					location.Led.PixelDidChangeColor += Led_PixelDidChangeColor;
					// A full pass restores the type-based colour, so start holds that
					// CreateProblem made problem holds turn back to StartColor. Each colour change
					// fires PixelDidChangeColor, which acts only on lit LEDs in Add mode.
					switch (location.Type)
					{
						case MoveType.Start:
							location.Led.Color = StartColor;
							break;
						case MoveType.Problem:
							location.Led.Color = ProblemColor;
							break;
						case MoveType.End:
							location.Led.Color = EndColor;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Keeps an existing move's colour and start/end flags in step with a lit LED. It never
		/// adds a move, and the event's sender is the pixel, not the board.
		/// </summary>
		void Led_PixelDidChangeColor(object sender, EventArgs e)
		{
			if (NewProblem.IsNotNull() && Mode == SystemMode.Add)
			{
				var pixel = (RGBPixel)sender;
				if (pixel.SwitchedOn)
				{
					var move = NewProblem.Moves.FirstOrDefault(it => it.Description == pixel.PixelLocation.Name);
					if (move.IsNotNull())
					{
						move.Color = pixel.Color;
						move.IsStart = pixel.PixelLocation.Type == MoveType.Start;
						move.IsEnd = pixel.PixelLocation.Type == MoveType.End;
						DidUpdateProblemMoveColor?.Invoke(sender, move);
					}
				}
			}
		}

		/// <summary>
		/// The isChangingProblem check stops resets from deleting moves of the incoming problem.
		/// DidRemoveProblemMove is raised even when no move matched, with a null argument.
		/// </summary>
		void Led_PixelDidSwitchOff(object sender, EventArgs e)
		{
			if (NewProblem.IsNotNull() && Mode == SystemMode.Add && !isChangingProblem)
			{
				var pixel = (RGBPixel)sender;
				var move = NewProblem.Moves.FirstOrDefault(it => it.Description == pixel.PixelLocation.Name);
				if (move.IsNotNull())
				{
					NewProblem.Moves.Remove(move);
				}
				DidRemoveProblemMove?.Invoke(this, move);
			}
		}

		public void HoldSelected(Location location)
		{
			DidSelectHold?.Invoke(this, location);
		}

		public void BeginReloadMoonBoardBackdrop()
		{
			ReloadMoonBoardBackdrop?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// A full pass with the stored Width and Height, so types, colours and handlers are
		/// reapplied. Before any SetBoardParams call, Width is 0 and nothing is enumerated.
		/// </summary>
		public void LoadSetup()
		{
			EnumerateLEDs(Width, Height, false);
			DidChangeHoldsetup?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseHoldsHaveRendered()
		{
			HoldsHaveRendered?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Adds a move for a newly lit hold, or updates its colour if the problem already has one;
		/// the start and end flags come from the pixel's location type.
		/// </summary>
		void Led_PixelDidSwitchOn(object sender, EventArgs e)
		{
			if (NewProblem.IsNotNull() && Mode == SystemMode.Add)
			{
				var pixel = (RGBPixel)sender;
				var move = NewProblem.Moves.FirstOrDefault(it => it.Description == pixel.PixelLocation.Name);
				if (move.IsNull())
				{
					move = new MoveView
					{
						Description = pixel.PixelLocation.Name,
						IsStart = pixel.PixelLocation.Type == MoveType.Start,
						IsEnd = pixel.PixelLocation.Type == MoveType.End,
						Color = pixel.Color
					};
					NewProblem.Moves.Add(move);
				}
				else
				{
					move.Color = pixel.Color;
				}
				DidUpdateProblemMoves?.Invoke(this, move);
			}
		}

		/// <summary>
		/// End is tested first, so an index in both arrays would be End; an index in neither is
		/// Problem.
		/// </summary>
		public MoveType GetLocationType(int index)
		{
			if (EndLocation.Contains(index))
			{
				return MoveType.End;
			}
			if (StartLocation.Contains(index))
			{
				return MoveType.Start;
			}
			return MoveType.Problem;
		}

		/// <summary>
		/// Each move becomes a type letter plus LED index, e.g. S5 or P40, sorted in descending
		/// current-culture order: S before P before E, and P9 before P40 because '9' &gt; '4'.
		/// Moves with no matching location give an empty string, which sorts last. The query is
		/// deferred and runs again on each enumeration.
		/// </summary>
		public IEnumerable<string> ProblemMovesTolist(ProblemView problemView)
		{
			var comparer = new MoveComparer();
			return problemView.Moves.
				Select(it => ProblemMoveToIndex(it))
				.OrderByDescending(it => it, comparer);
		}

		/// <summary>
		/// The location is matched by Name; IsStart takes precedence over IsEnd when both are set.
		/// </summary>
		public string ProblemMoveToIndex(MoveView move)
		{
			var location = Locations.FirstOrDefault(it => it.Name == move.Description);
			if (location.IsNotNull())
			{
				var type = move.IsStart ? "S" : move.IsEnd ? "E" : "P";
				return $"{type}{location.Led.Index}";
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// Plain current-culture ordering, as string.CompareTo gives.
	/// </summary>
	public class MoveComparer : IComparer<string>
	{
		public int Compare(string moveA, string moveB)
		{
			return moveA.CompareTo(moveB);
		}
	}
}
