/*
 * The phases a timer counts: prepare, climb, problem rest and set rest.
 */
namespace IxdeTia.ViewModels
{
    public enum TimerTimeType { Prepare, Climb, ProblemRest, SetRest }
}
