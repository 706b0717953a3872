/*
 * Names a problem setter. FromUserId reads id and name from a problem with that setter id, giving
 * null if there is none and leaving ProblemCount zero.
 */
namespace IxdeTia.DataViews
{
    public class SetterView
    {
        public string Id { get; set; }

        public string SetBy { get; set; }

        public int ProblemCount { get; set; }

        public static SetterView FromUserId(string userId) =>
            App.Workunit.Context.FindWithQuery<SetterView>(
                "select setbyid as id, setby from problem where setbyid = ? limit 1", userId);
    }
}
