/*
 * Shared enumerations for actions, filters, sort orders, hold and move kinds, contact status and
 * sync state. Every enum except ActionTarget numbers its members implicitly from zero in
 * declaration order, so the integer behind each member depends on its position. Inserting or
 * reordering members changes any number already stored or sent.
 */
namespace IxdeTia.Shared
{
    public enum Action
    {
        /// <summary>
        /// None is 0, so an unset Action reads as None.
        /// </summary>
        None,
        Added,
        Updated,
        Deleted,
        BannedWord,
        Banned,
        AttemptedOtherUserAccountAccess
    }

    /// <summary>
    /// Values are explicit and start at 1, so default(ActionTarget) is 0 and matches no member.
    /// </summary>
    public enum ActionTarget
    {
        User = 1,
        Problem = 2,
        Holdsetup = 3,
        MoonBoard = 4,
        Logbook = 5
    }

    public enum ApiStatus
    {
        None,
        Ok,
        Error
    }

    public enum ApplicationTypes
    {
        JavaScript,
        NativeConfidential
    }

    public enum AssessmentProblemType
    {
        Notset,
        MaximumProblem,
        AnitMaximumProblem,
        RepetitionProblem
    }

    public enum ContactStatus
    {
        Pending,
        Approved,
        Blocked,
        RequestSent,
        Deletion,
        Denied
    }

    /// <summary>
    /// Values follow declaration order, not compass order; E is 7 and Center (no direction) 8, so
    /// reordering changes stored numbers.
    /// </summary>
    public enum Direction
    {
        N, NE, SE, S, SW, W, NW, E, Center
    }

    public enum Filter
    {
        None,
        SetbyMe,
        SetbyOther,
        Logbook,
        Benchmark,
        Master,
        Projects,
        Grade,
        Profile,
        Date,
        Tries,
        RemoveProblem,
        RemoveBookmarked20,
        UnRepeated,
        BetaVideo,
        MoreInfo,
        DeleteAll,
        Clear,
        GradeExact,
        Setters
    }

    public enum FilterState
    {
        Problems,
        Bookmarked
    }

    public enum HoldType
    {
        Unknown,
        Crimp,
        Sloper,
        Pocket,
        Jug,
        Incut,
        Edge,
        Pinch,
        Volume
    }

    public enum MoveType
    {
        Notset,
        Start,
        Problem,
        End,
        Foot
    }

    public enum ShareType
    {
        List,
        Problem
    }

    public enum Sort
    {
        None,
        Newest,
        Oldest,
        Easiest,
        Hardest,
        Rating,
        MostRepeats,
        LeastRepeats,
        Name
    }

    public enum State
    {
        /// <summary>
        /// Notset is 0, so a newly created State value reads as Notset until it is assigned.
        /// </summary>
        Notset,
        Added,
        Deleted,
        Updated,
        Synced,
        Private
    }

    public enum VideoType
    {
        YouTube,
        Vimeo,
        Instagram
    }
}
