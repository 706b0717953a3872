// Stand-in for the AlphaChiTech virtualizing collection (not served here): the manager that
// carries out work on the UI thread and runs queued upkeep (dropping surplus pages) when pumped.
namespace AlphaChiTech.VirtualizingCollection
{
    using System;
    using System.Collections.Concurrent;

    public class VirtualizationManager
    {
        static readonly VirtualizationManager instance = new VirtualizationManager();
        readonly ConcurrentQueue<Action> actions = new ConcurrentQueue<Action>();
        Action<Action> uiThreadExcecuteAction;

        public static VirtualizationManager Instance => instance;

        /// <summary>True once the app has told the manager how to run work on its UI thread.</summary>
        public static bool IsInitialized { get; private set; }

        public Action<Action> UiThreadExcecuteAction
        {
            get => uiThreadExcecuteAction;
            set
            {
                uiThreadExcecuteAction = value;
                IsInitialized = value != null;
            }
        }

        /// <summary>Runs the action through UiThreadExcecuteAction, or at once when none is set.</summary>
        public void RunOnUi(Action action)
        {
            if (uiThreadExcecuteAction != null)
                uiThreadExcecuteAction(action);
            else
                action();
        }

        /// <summary>Queues upkeep work for the next ProcessActions.</summary>
        public void AddAction(Action action) => actions.Enqueue(action);

        /// <summary>Runs the queued upkeep work; the app calls this once a second.</summary>
        public void ProcessActions()
        {
            while (actions.TryDequeue(out var action))
                action();
        }
    }
}
