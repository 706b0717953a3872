/*
 * Runs a climbing interval timer, either for a board workout or for a single-problem assessment.
 * ActivateTimer turns the configured sets, problem counts and rest times into an ordered list of
 * timed segments, and the start command then counts them down one second at a time through
 * Device.StartTimer. Each tick lowers both the segment seconds and the total seconds. When a
 * segment reaches zero, the workout or assessment runner picks the next segment, ProccessTimerTime
 * updates the label, colour, problem and counters, and a new tick loop begins unless the workout
 * is complete. Pausing clears startTimer so the running loop returns false, and a generation
 * counter retires stale loops; ResetTimer zeroes everything, so ActivateTimer must run again
 * before the next start.
 */
namespace IxdeTia.ViewModels
{
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Views;
    using IxdeTia.DataViews;
    using IxdeTia.Extensions;
    using IxdeTia.Media;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Windows.Input;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public class TimerViewModel : BaseViewModel
    {
        private int activeTimerReps;
        private int activeTimerSets;
        private int activeTimerRepeats;

        private string activeTimerDuration;
        private string activeTimerDurationText;
        private string activeTimerRepText;

        private ICommand startTimerCommand;
        private ICommand resetTimerCommand;

        private ProblemView activeTimerProblem;
        private string activeTimerRemaining;

        private const string StartTimerButtonText = "START";
        private const string PauseTimerButtonText = "PAUSE";

        /// <summary>
        /// In assessment mode, currentTimer is the segment now counting down and lastTimer the one
        /// just finished; CreateTimerRepeat sets currentTimer to the first segment of the list.
        /// </summary>
        private TimerTime currentTimer;
        private TimerTime lastTimer;
        /// <summary>
        /// Seconds left in the current segment; each tick lowers it by one, and a value of zero
        /// ends the segment.
        /// </summary>
        private double duration;
        /// <summary>
        /// True while the countdown runs. CanStartTimer toggles it, and ResetTimer, the reset
        /// command and settings navigation clear it. Each tick checks it first, so clearing it
        /// stops the loop within a second.
        /// </summary>
        private bool startTimer = false;
        /// <summary>
        /// Ordered segments for the whole session, including every repeat pass. ActivateTimer
        /// rebuilds it, and the runners only read it by index.
        /// </summary>
        private List<TimerTime> activeTimerTimes;
        private bool timerIsRunning;
        /// <summary>
        /// Index into activeTimerTimes of the segment now running in workout mode; index 0 is the
        /// segment loaded by CreateTimerRepeat.
        /// </summary>
        private int activeTimerInteration;
        private int activeTimerTotalInterations;
        /// <summary>
        /// Position of the shown problem: currentSetIndex selects the set in Timer.Sets and
        /// currentProblemIndex the problem within it.
        /// </summary>
        private int currentSetIndex;
        private int currentProblemIndex;
        /// <summary>
        /// Seconds left across all segments, shown as ActiveTimerRemaining and lowered once per
        /// tick.
        /// </summary>
        private double totalTime;
        /// <summary>
        /// Number of extra repeat passes entered so far; ProccessTimerTime compares it with
        /// Timer.Repeats at a set rest after the last set.
        /// </summary>
        private int activeTimerRepeatInteration;
        /// <summary>
        /// Raised by each StartTimer call. A tick callback keeps running only while its captured
        /// value still matches.
        /// </summary>
        private int timerGeneration;

        private ICommand moonbuttonCommand;

        private MoonTimerView timer;
        private ObservableCollection<MyListView> listSets;
        private int sets;
        private MoonboardViewModel moonboardVM;
        private MoonTimerSettingsView timerSettings;

        public bool IsAssessmentTimer { get; set; }

        private string activeTimerCommandButtonText = StartTimerButtonText;
        private Color activeTimerDurationTextColor = AppSettings.MoonGreyColor;

        public Color ActiveTimerDurationTextColor
        {
            get
            {
                return activeTimerDurationTextColor;
            }

            set
            {
                activeTimerDurationTextColor = value;
                RaisePropertyChanged();
            }
        }

        public int ActiveTimerRepeats
        {
            get
            {
                return activeTimerRepeats;
            }

            set
            {
                activeTimerRepeats = value;
                RaisePropertyChanged();
            }
        }

        public string ActiveTimerCommandButtonText
        {
            get
            {
                return activeTimerCommandButtonText;
            }

            set
            {
                activeTimerCommandButtonText = value;
                RaisePropertyChanged();
            }
        }

        public int ActiveTimerReps
        {
            get
            {
                return activeTimerReps;
            }

            set
            {
                activeTimerReps = value;
                RaisePropertyChanged();
            }
        }

        public string ActiveTimerRepText
        {
            get
            {
                return activeTimerRepText;
            }

            set
            {
                activeTimerRepText = value;
                RaisePropertyChanged();
            }
        }

        public string ActiveTimerDurationText
        {
            get
            {
                return activeTimerDurationText;
            }

            set
            {
                activeTimerDurationText = value;
                RaisePropertyChanged();
            }
        }

        public ProblemView ActiveTimerProblem
        {
            get
            {
                return activeTimerProblem;

            }

            set
            {
                activeTimerProblem = value;
                RaisePropertyChanged();
            }
        }

        public int ActiveTimerSets
        {
            get
            {
                return activeTimerSets;

            }

            set
            {
                activeTimerSets = value;
                RaisePropertyChanged();
            }
        }

        public string ActiveTimerDuration
        {
            get
            {
                return activeTimerDuration;

            }

            set
            {
                activeTimerDuration = value;
                RaisePropertyChanged();
            }
        }

        public string ActiveTimerRemaining
        {
            get
            {
                return activeTimerRemaining;

            }

            set
            {
                activeTimerRemaining = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Before the settings page is opened, startTimer is cleared, so the next tick returns
        /// false and the countdown stops. The button text is not changed here.
        /// </summary>
        public override ICommand MoonbuttonCommand => moonbuttonCommand ?? (moonbuttonCommand = new RelayCommand<string>(async (it) =>
        {
            switch (it)
            {
                case "TimerSettings":
                    startTimer = false;
                    break;
            }

            await NavigateToAsync(it).ConfigureAwait(false);
        }));

        /// <summary>
        /// Does nothing unless a timer with at least one set is loaded. Otherwise it rebuilds the
        /// segment list from scratch and loads the first segment through CreateTimerRepeat.
        /// </summary>
        public void ActivateTimer()
        {
            if (Timer.IsNotNull() && Timer.Sets.IsNotNullAndHasItems())
            {
                ActiveTimerSets = Timer.Sets.Count;
                // The first segment is the prepare segment only when a prepare time is set, so the
                // label matches that segment.
                ActiveTimerDurationText = Timer.PrepareTime.IsNotZero() ? "GET READY" : "CLIMB";

                // Clearing keeps a second activation from appending to the previous list.
                if (activeTimerTimes.IsNull())
                {
                    activeTimerTimes = new List<TimerTime>();
                }
                else
                {
                    activeTimerTimes.Clear();
                }

                // The loop runs Timer.Repeats + 1 passes. Every pass except the last adds a set
                // rest after its last set. With Repeats = 1 there are two passes, and only the
                // first ends in a set rest, which the runner later uses to start the repeat.
                var repeats = 0;

                do
                {
                    CreateTimerTimes(!(repeats == Timer.Repeats));

                    repeats++;
                } while (repeats <= Timer.Repeats);

                ActiveTimerDurationTextColor = AppSettings.MoonGreyColor;
                ActiveTimerCommandButtonText = StartTimerButtonText;

                activeTimerTotalInterations = activeTimerTimes.Count;

                CreateTimerRepeat();
            }
        }


        /// <summary>
        /// Assumes the list has at least one entry and the first set has at least one problem,
        /// because both are indexed at 0 without checks.
        /// </summary>
        private void CreateTimerRepeat()
        {
            currentTimer = activeTimerTimes[0];
            duration = currentTimer.Time.TotalSeconds;
            ActiveTimerDuration = TimeSpan.FromSeconds(duration).ToTimerFormat();
            ActiveTimerProblem = Timer.Sets[0][0];

            if (!IsAssessmentTimer)
            {
                ActiveTimerReps = Timer.Sets[0].Count;
            }

            ActiveTimerRepeats = Timer.Repeats;

            // Sums every segment, so the remaining-time display covers all repeat passes. For
            // example, a 10 s prepare plus three 30 s climbs gives 100 s.
            totalTime = activeTimerTimes.Sum(it => it.Time.TotalSeconds);

            ActiveTimerRemaining = TimeSpan.FromSeconds(totalTime).ToTimerFormat();
        }

        /// <summary>
        /// Appends one pass of segments to activeTimerTimes. includeFinalRest decides whether the
        /// pass ends with a set rest.
        /// </summary>
        private void CreateTimerTimes(bool includeFinalRest = false)
        {
            // The prepare segment is inserted at the front only if the list has none yet, so later
            // passes never add a second one.
            if (Timer.PrepareTime != TimeSpan.Zero)
            {
                if (activeTimerTimes.FirstOrDefault(it => it.TimeType == TimerTimeType.Prepare).IsNull())
                {
                    activeTimerTimes.Insert(0, new TimerTime
                    {
                        Time = Timer.PrepareTime,
                        TimeType = TimerTimeType.Prepare
                    });
                }
            }

            // An assessment pass appends a single climb segment, plus a problem rest only when the
            // list already holds one.
            if (IsAssessmentTimer)
            {
                activeTimerTimes.Add(new TimerTime
                {
                    Time = Timer.ClimbTime,
                    TimeType = TimerTimeType.Climb
                });

                if (activeTimerTimes.Any(it => it.TimeType == TimerTimeType.ProblemRest))
                {
                    activeTimerTimes.Add(new TimerTime
                    {
                        Time = Timer.ProblemRestTime,
                        TimeType = TimerTimeType.ProblemRest
                    });
                }
            }
            else
            {
                // Every problem gets a climb, and problem rests go between climbs within a set.
                // For 2 sets of 3 with all rests set and no repeats, the result is prepare, C R C
                // R C, set rest, C R C R C: 12 segments.
                for (var set = 0; set < Timer.Sets.Count; set++)
                {
                    for (var repeat = 0; repeat < Timer.Sets[set].Count; repeat++)
                    {
                        activeTimerTimes.Add(new TimerTime
                        {
                            Time = Timer.ClimbTime,
                            TimeType = TimerTimeType.Climb
                        });

                        if (Timer.ProblemRestTime.IsNotZero())
                        {
                            if (repeat + 1 != Timer.Sets[set].Count)
                            {
                                activeTimerTimes.Add(new TimerTime
                                {
                                    Time = Timer.ProblemRestTime,
                                    TimeType = TimerTimeType.ProblemRest
                                });
                            }
                        }
                    }

                    if (Timer.SetRestTime.IsNotZero())
                    {
                        // The set rest is skipped after the last set unless includeFinalRest is
                        // set. The non-short-circuit & gives the same result as && here.
                        if (set != Timer.Sets.Count - 1 || (set == Timer.Sets.Count - 1 & includeFinalRest))
                        {
                            activeTimerTimes.Add(new TimerTime
                            {
                                Time = Timer.SetRestTime,
                                TimeType = TimerTimeType.SetRest
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops the countdown and zeroes state before rebuilding, so the button reads START and
        /// the first segment is loaded again.
        /// </summary>
        public ICommand ResetTimerCommand => resetTimerCommand ?? (resetTimerCommand = new RelayCommand(() =>
        {
            startTimer = false;
            ResetTimer();
            ActivateTimer();
        }));


        public ICommand StartTimerCommand => startTimerCommand ?? (startTimerCommand = new RelayCommand(() =>
        {
            CanStartTimer();
        }));


        /// <summary>
        /// Toggles between running and paused. When the LED board setting is on and Bluetooth is
        /// not connected, it only asks the board view model to connect and changes no timer state.
        /// </summary>
        public void CanStartTimer()
        {
            if (((TimerSettings.UseLedMoonBoard && App.BluetoothSystem.IsConnected) || !TimerSettings.UseLedMoonBoard))
            {
                startTimer = !startTimer;

                if (startTimer)
                {
                    // ResetTimer leaves ActiveTimerSets at 0, so a start after a reset or after a
                    // completed workout rebuilds the segment list first.
                    if (ActiveTimerSets == 0)
                    {
                        ActivateTimer();
                    }

                    ActiveTimerCommandButtonText = PauseTimerButtonText;

                    // In workout mode the current problem is sent to the board when the countdown
                    // starts or resumes.
                    if (!IsAssessmentTimer)
                    {
                        DisplayProblem(ActiveTimerProblem, true);
                    }

                    StartTimer();
                }
                else
                {
                    // A pause only changes the button text. The tick callback sees startTimer
                    // false and ends the loop, while duration and totalTime keep their values for
                    // a resume.
                    ActiveTimerCommandButtonText = StartTimerButtonText;
                }
            }
            else
            {
                App.Locator.Moonboard.ConnectBluetooth();
            }
        }

        /// <summary>
        /// Starts a fresh one-second loop for the current segment. Device.StartTimer keeps calling
        /// the callback for as long as it returns true.
        /// </summary>
        private void StartTimer()
        {
            var generation = ++timerGeneration;
            // After a pause and a resume inside one second, the old loop would still find
            // startTimer true. The generation check makes it return false, so two loops never tick
            // together.
            Func<bool> callback = () => generation == timerGeneration && CheckSetsAndStartWorkTimer();

            // This sounds the prompt at once only when the whole segment is no longer than
            // PromptSeconds.
            BeepOrSpeak();
            Device.StartTimer(TimeSpan.FromSeconds(1), callback);
        }

        /// <summary>
        /// One tick of the countdown. It returns true to keep the loop alive, or false when paused
        /// or when the segment ends, in which case the runner has already started a new loop if one
        /// is needed.
        /// </summary>
        private bool CheckSetsAndStartWorkTimer()
        {
            if (!startTimer)
            {
                return false;
            }

            duration--;
            totalTime--;
            ActiveTimerDuration = TimeSpan.FromSeconds(duration).ToTimerFormat();
            ActiveTimerRemaining = TimeSpan.FromSeconds(totalTime).ToTimerFormat();

            // A segment ends when duration reaches exactly zero; any other value keeps the loop
            // running.
            timerIsRunning = duration != 0;

            // The runner loads the next segment and calls StartTimer, which raises the generation,
            // so this loop must end by returning false.
            if (!timerIsRunning)
            {
                if (IsAssessmentTimer)
                {
                    RunAsessmentTimer();
                }
                else
                {
                    RunWorkoutTimer();
                }
            }
            else
            {
                // Above one second the countdown prompt plays through BeepOrSpeak. On the last
                // second, beeps play the distinct end beep and voice speaks the number.
                if (duration > 1)
                {
                    BeepOrSpeak();
                }
                else if (TimerSettings.EnableBeeps)
                {
                    DependencyService.Get<IMoonMedia>().PlayEndBeep();
                }
                else
                {
                    BeepOrSpeak();
                }
            }


            return timerIsRunning;
        }


        /// <summary>
        /// Picks the next assessment segment by the type of the one just finished. After prepare,
        /// climb or problem rest it takes index 1, the first segment after the prepare at index 0,
        /// and after any other type it takes index 2.
        /// </summary>
        private void RunAsessmentTimer()
        {
            lastTimer = currentTimer;

            currentTimer = lastTimer.TimeType switch
            {
                TimerTimeType.Prepare => activeTimerTimes[1],
                TimerTimeType.Climb => activeTimerTimes[1],
                TimerTimeType.ProblemRest => activeTimerTimes[1],
                _ => activeTimerTimes[2],
            };

            duration = currentTimer.Time.TotalSeconds;

            // duration is set before ProccessTimerTime so that spoken rest lengths use the new
            // segment's seconds.
            ProccessTimerTime(currentTimer, lastTimer.TimeType);

            ActiveTimerDuration = TimeSpan.FromSeconds(duration).ToTimerFormat();
            StartTimer();
        }

        /// <summary>
        /// Steps to the next entry of activeTimerTimes, or finishes the workout after the last one.
        /// </summary>
        private void RunWorkoutTimer()
        {
            activeTimerInteration++;

            // activeTimerInteration equals Count only after the last segment has run, so the
            // indexes below stay within range.
            if (activeTimerInteration != activeTimerTimes.Count)
            {
                // The previous segment's type lets ProccessTimerTime tell a new climb from two
                // climbs in a row.
                var lastTimerType = activeTimerTimes[activeTimerInteration - 1].TimeType;
                var timertime = activeTimerTimes[activeTimerInteration];

                duration = timertime.Time.TotalSeconds;

                ProccessTimerTime(timertime, lastTimerType);

                ActiveTimerDuration = TimeSpan.FromSeconds(duration).ToTimerFormat();
                StartTimer();
            }
            else
            {
                // ResetTimer zeroes the counters and sets, so the next start rebuilds the list.
                // The completion text is spoken with isComplete, which ignores the voice setting.
                timerIsRunning = false;
                ResetTimer();
                ActiveTimerDurationText = "WORKOUT COMPLETE";

                Speak(ActiveTimerDurationText, true);
            }

        }

        /// <summary>
        /// Applies the entry into a new segment: label, colour, spoken cue and the move to the next
        /// problem. Moving happens once per segment change, at the rest that follows a climb or at
        /// a climb that follows a climb.
        /// </summary>
        private void ProccessTimerTime(TimerTime timerTime, TimerTimeType lastTimerType)
        {
            switch (timerTime.TimeType)
            {
                case TimerTimeType.Climb:

                    ActiveTimerDurationTextColor = Xamarin.Forms.Color.FromHex("#2FB72F");
                    ActiveTimerDurationText = "CLIMB";

                    // A climb after prepare or a rest only announces itself, because the rest
                    // already moved to the next problem. Back-to-back climbs occur when the
                    // problem rest is zero, so the workout moves on here instead.
                    if (lastTimerType != timerTime.TimeType)
                    {
                        Speak("Start climbing");
                    }
                    else if (!IsAssessmentTimer)
                    {
                        Speak("Continue climbing");
                        MoveToNextProblem();
                    }
                    else
                    {
                        // In an assessment the counter rises and the spoken rep number is one
                        // above it: a counter of 1 announces rep 2.
                        ActiveTimerReps++;
                        Speak($"Begin rep {ActiveTimerReps + 1}");
                    }

                    break;
                case TimerTimeType.ProblemRest:

                    // Workout mode moves to the next problem at the start of the rest, so the
                    // board shows it during the rest.
                    Speak($"Rest for {duration.TimeValueToElementText()}");
                    ActiveTimerDurationTextColor = Xamarin.Forms.Color.FromHex("#C60000");
                    ActiveTimerDurationText = "REST";

                    if (!IsAssessmentTimer)
                    {
                        MoveToNextProblem();
                    }
                    else
                    {
                        ActiveTimerReps++;
                    }
                    break;
                case TimerTimeType.SetRest:

                    ActiveTimerDurationTextColor = Xamarin.Forms.Color.FromHex("#C60000");
                    Speak($"Rest for {duration.TimeValueToElementText()}");
                    // A set rest marks one set as finished. The next set's first problem is
                    // loaded and shown.
                    ActiveTimerSets--;
                    ActiveTimerDurationText = "REST";
                    // currentSetIndex is past the last set only when this rest ends a whole pass.
                    // A rest like that exists only when more passes follow.
                    currentSetIndex++;

                    if (currentSetIndex < Timer.Sets.Count)
                    {
                        currentProblemIndex = 0;
                        ActiveTimerReps = Timer.Sets[currentSetIndex].Count;
                        ActiveTimerProblem = Timer.Sets[currentSetIndex][currentProblemIndex];
                        DisplayProblem(ActiveTimerProblem, true);
                    }
                    else if (activeTimerRepeatInteration < Timer.Repeats)
                    {
                        // A new pass starts at set 0 with its counters refilled;
                        // ActiveTimerRepeats counts down the passes left.
                        activeTimerRepeatInteration++;

                        currentSetIndex = 0;
                        currentProblemIndex = 0;
                        ActiveTimerRepeats--;
                        ActiveTimerReps = Timer.Sets[currentSetIndex].Count;
                        ActiveTimerSets = Timer.Sets.Count;

                        ActiveTimerProblem = Timer.Sets[currentSetIndex][currentProblemIndex];
                        DisplayProblem(ActiveTimerProblem, true);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Goes to the next problem in the current set. After the last one it moves to the first
        /// problem of the next set, wrapping to the first set, so the index never runs past the end
        /// of a set.
        /// </summary>
        private void MoveToNextProblem()
        {
            currentProblemIndex++;

            // A wrap happens with zero set rest time, where the last climb of a set runs straight
            // into the next set. The modulo brings the last set back to set 0 for a repeat pass.
            // Reps is set to count + 1 so that the decrement below leaves the full count: a set of
            // 3 shows 3.
            if (currentProblemIndex == Timer.Sets[currentSetIndex].Count)
            {
                currentProblemIndex = 0;
                currentSetIndex = (currentSetIndex + 1) % Timer.Sets.Count;
                ActiveTimerReps = Timer.Sets[currentSetIndex].Count + 1;
            }

            ActiveTimerProblem = Timer.Sets[currentSetIndex][currentProblemIndex];
            DisplayProblem(ActiveTimerProblem, true);
            ActiveTimerReps--;
        }

        /// <summary>
        /// Zeroes every counter and clears startTimer, which ends any running loop on its next
        /// tick. activeTimerTimes is left as it is until ActivateTimer rebuilds it.
        /// </summary>
        public void ResetTimer()
        {
            activeTimerRepeatInteration = 0;
            totalTime = 0;
            startTimer = false;
            duration = 0;
            activeTimerInteration = 0;
            activeTimerTotalInterations = 0;
            currentSetIndex = 0;
            currentProblemIndex = 0;
            ActiveTimerRepeats = 0;
            // Zero sets is the marker CanStartTimer uses to rebuild the timer on the next start.
            ActiveTimerSets = 0;
            ActiveTimerReps = 0;
            ActiveTimerRepeats = 0;
            ActiveTimerDurationTextColor = AppSettings.MoonGreyColor;
            ActiveTimerRemaining = TimeSpan.FromSeconds(totalTime).ToTimerFormat();
            ActiveTimerDuration = TimeSpan.FromSeconds(duration).ToTimerFormat();
            ActiveTimerCommandButtonText = StartTimerButtonText;
            currentTimer = null;
            lastTimer = null;
        }



        /// <summary>
        /// Ordinary cues are spoken only when voice is enabled and the segment, whose length
        /// duration already holds when callers run, is longer than 10 seconds. isComplete overrides
        /// both checks.
        /// </summary>
        private void Speak(string text, bool isComplete = false)
        {
            if (isComplete || (TimerSettings.EnableVoice && duration > 10))
            {
                _ = TextToSpeech.SpeakAsync(text);
            }
        }

        /// <summary>
        /// Prompts only within the last PromptSeconds of a segment, and never at zero. With
        /// PromptSeconds = 3 it sounds at 3, 2 and 1.
        /// </summary>
        private void BeepOrSpeak(string text = null)
        {
            if (!TimerSettings.NoSounds && duration <= TimerSettings.PromptSeconds && duration > 0)
            {
                if (TimerSettings.EnableBeeps || TimerSettings.EnableVoice)
                {
                    // Beeps take precedence over voice; when only voice is enabled, the remaining
                    // seconds are spoken as a number.
                    if (TimerSettings.EnableBeeps)
                    {
                        DependencyService.Get<IMoonMedia>().PlayBeep();
                    }
                    else
                    {
                        _ = TextToSpeech.SpeakAsync(duration.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Fetched lazily from App.Locator on first read and kept afterwards.
        /// </summary>
        public MoonboardViewModel MoonboardVM
        {
            get
            {
                if (moonboardVM.IsNull())
                {
                    moonboardVM = App.Locator.Moonboard;
                }

                return moonboardVM;
            }
        }

        public ObservableCollection<MyListView> ListSets
        {
            get
            {
                if (listSets.IsNull())
                {
                    listSets = new ObservableCollection<MyListView>();
                }

                return listSets;
            }

            set
            {
                listSets = value;
                RaisePropertyChanged();
            }
        }

        public int Sets
        {
            get => sets;
            set
            {
                sets = value;
                RaisePropertyChanged();
            }
        }

        public MoonTimerView Timer
        {
            get => timer;
            set
            {
                timer = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// A default settings instance is created on first read when none has been assigned, so the
        /// settings checks in this class always have an object to read.
        /// </summary>
        public MoonTimerSettingsView TimerSettings
        {
            get
            {
                if (timerSettings.IsNull())
                {
                    timerSettings = new MoonTimerSettingsView();
                }

                return timerSettings;
            }

            set
            {
                timerSettings = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The media service is initialized once here, before the beep calls made by the timer
        /// loops.
        /// </summary>
        public TimerViewModel(INavigationService navigationService) : base(navigationService)
        {
            DependencyService.Get<IMoonMedia>().Initialize();
        }

        /// <summary>
        /// Builds a fixed assessment timer: one set, 30-second climbs, and a prepare time equal to
        /// PromptSeconds. The mode flag is set first because ActivateTimer and CreateTimerTimes
        /// read it.
        /// </summary>
        public void SetAssessementTimer()
        {
            IsAssessmentTimer = true;
            Timer = new MoonTimerView()
            {
                Recurring = true,
                ClimbTime = TimeSpan.FromSeconds(30),
                Sets = new List<TimerSetView>() { new TimerSetView() },
                PrepareTime = TimeSpan.FromSeconds(TimerSettings.PromptSeconds)
            };

            // The set's only problem is the assessment's current problem, so ActivateTimer finds a
            // non-empty set.
            Timer.Sets[0].Add(App.Locator.Assessment.CurrentProblem);
            ActivateTimer();
        }

        /// <summary>
        /// Restores the prepare time from the current prompt setting before rebuilding, so a
        /// changed PromptSeconds takes effect.
        /// </summary>
        public void ResetPrepareTimeAndActivate()
        {
            Timer.PrepareTime = TimeSpan.FromSeconds(TimerSettings.PromptSeconds);
            ActivateTimer();
        }
    }
}
