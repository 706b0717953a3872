/*
 * Builds an assessment result from a MoonBoardAssessmentView. It copies the view's grade offset,
 * problem count, expected repetitions and message into its own properties and keeps the source
 * view in Assessment.
 */
using System.Collections.Generic;
using IxdeTia.Extensions;

namespace IxdeTia.Shared.Views.Assessment
{
    public class AssessmentResultView
    {
        public AssessmentResultView(MoonBoardAssessmentView view)
        {
            Assessment = view;
            Messages = new List<string>();

            // When the view fails IsNotNull, Messages stays an empty list, the numeric properties
            // stay 0 and Assessment holds the view as passed.
            if (view.IsNotNull())
            {
                GradeOffset = view.GradeOffset;
                NumberOfProblems = view.NumberOfProblems;
                ExpectedRepetitions = view.ExpectedRepetitions;

                // Message is added even when it is null, so the list can hold a null entry.
                Messages.Add(view.Message);
            }
        }

        public List<string> Messages { get; set; }
        public int ExpectedRepetitions { get; set; }
        public int GradeOffset { get; set; }
        public int NumberOfProblems { get; set; }
        public MoonBoardAssessmentView Assessment { get; set; }
    }
}
