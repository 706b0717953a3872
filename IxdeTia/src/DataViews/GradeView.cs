/*
 * Maps between a grade's Description and its VGrade and builds grade lists, all by querying the
 * grade table through GradeRepository. All and VAndFontGrades are cached in static fields on first
 * read and honour the configured low grade. AllGrades and SportGrades query again on every read.
 * Whether a list holds V grades or descriptions depends on App.MyMoonboard.UseVGrade at the time
 * the list is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxdeTia.Extensions;

namespace IxdeTia.DataViews
{
    public class GradeView : BaseView
    {
        #region Public properties

        public String Description { get;set; }
        public String VGrade { get;set; }



        public static string VGradeToFontGrade(string vGrade)
        {
            if (vGrade.IsNotEmpty())
            {
                // Matches the V grade case-insensitively. Several rows can share a V grade, so
                // ordering by description descending and taking one row returns the greatest
                // description string for it. Returns null when no row matches.
                var vGradeRepo = App.Workunit.GradeRepository.FindBySql("select * from grade where upper(vGrade) = ? order by description desc limit 1", new object[] { vGrade.ToUpper() });
                return vGradeRepo?.Description;
            }

            return null;
        }

        public static string FontGradeToVGrade(string grade)
        {
            if (grade.IsNotEmpty())
            {
                // Matches the description case-insensitively and returns that row's VGrade, or
                // null when nothing matches or the input is empty.
                var vGradeRepo = App.Workunit.GradeRepository.FindBySql("select * from grade where upper(description) = ? limit 1", new object[] { grade.ToUpper() });
                return vGradeRepo?.VGrade;
            }

            return null;
        }

        private static List<string> all;
        public static List<string> All
        {
            get
            {
                // Built only once, so later changes to the configuration or to UseVGrade are
                // picked up only after the setter clears the cache with null.
                if (all.IsNull())
                {
                    all = new List<string>();

                    // When a configuration has both LowGrade and HighGrade set, only LowGrade
                    // bounds the query; otherwise the floor is 6B+. The >= compares description
                    // strings, not grade values.
                    var grades = App.MyMoonboard.MoonBoardConfiguration.IsNotNull() && App.MyMoonboard.MoonBoardConfiguration.LowGrade.IsNotEmpty()
                                    && App.MyMoonboard.MoonBoardConfiguration.HighGrade.IsNotEmpty() ?
                                            App.Workunit.GradeRepository.GetWithRawSql("select * from grade where assessmentonly = 0 and description >= ? order by description asc", App.MyMoonboard.MoonBoardConfiguration.LowGrade) :
                                            App.Workunit.GradeRepository.GetWithRawSql("select * from grade where assessmentonly = 0 and description >= '6B+' order by description asc");

                    grades.ForEach(it =>
                    {
                        if (App.MyMoonboard.UseVGrade)
                        {
                            // Several descriptions can map to the same V grade, so each V grade is
                            // added only once; descriptions are added as returned.
                            if (!all.Contains(it.VGrade))
                            {
                                all.Add(it.VGrade);
                            }
                        }
                        else
                            all.Add(it.Description);
                    });
                }

                return all;
            }
            set { all = value; }
        }

        public static List<string> AllGrades
        {
            get
            {
                // Uncached and with no lower bound: every non-assessment grade, in the same V
                // grade or description form as All.
                var grades = App.Workunit.GradeRepository.GetWithRawSql("select * from grade where assessmentonly = 0  order by description asc");

                List<String> all = new List<string>();
                grades.ForEach(it =>
                {
                    if (App.MyMoonboard.UseVGrade)
                    {
                        if (!all.Contains(it.VGrade))
                        {
                            all.Add(it.VGrade);
                        }
                    }
                    else
                        all.Add(it.Description);
                });

                return all;
            }
        }

        public static List<string> SportGrades
        {
            get
            {
                // Includes assessment-only rows and always returns descriptions, whatever
                // UseVGrade is.
                var grades = App.Workunit.GradeRepository.GetWithRawSql("select * from grade order by description asc");

                List<String> all = new List<string>();
                all.AddRange(grades.Select(it => it.Description));

                return all;
            }
        }

        private static List<GradeView> vAndFontGrades;
        public static List<GradeView> VAndFontGrades
        {
            get
            {
                if (vAndFontGrades.IsNull())
                {
                    vAndFontGrades = new List<GradeView>();

                    // Same selection as All, but keeps each row's description and V grade together
                    // and does not remove duplicates.
                    var grades = App.MyMoonboard.MoonBoardConfiguration.IsNotNull() && App.MyMoonboard.MoonBoardConfiguration.LowGrade.IsNotEmpty()
                                    && App.MyMoonboard.MoonBoardConfiguration.HighGrade.IsNotEmpty() ?
                                            App.Workunit.GradeRepository.GetWithRawSql("select * from grade where assessmentonly = 0 and description >= ? order by description asc", App.MyMoonboard.MoonBoardConfiguration.LowGrade) :
                                            App.Workunit.GradeRepository.GetWithRawSql("select * from grade where assessmentonly = 0 and description >= '6B+' order by description asc");

                    grades.ForEach(it =>
                    {
                        vAndFontGrades.Add(new GradeView { Description = it.Description, VGrade = it.VGrade });
                    });
                }

                return vAndFontGrades;
            }
            set { vAndFontGrades = value; }
        }

        public static ProblemView ConvertGrades(ProblemView view, bool convertToVGrade = false, bool updateProblemInDb = true)
        {
            // Converts only when the caller asks and UseVGrade is on. The view is changed in place
            // and returned, and Grade becomes null if no description matches.
            if (convertToVGrade && App.MyMoonboard.UseVGrade)
            {
                view.Grade = FontGradeToVGrade(view.Grade);
            }

            return view;
        }

        public static LogbookEntryView ConvertGrades(LogbookEntryView view, bool convertToVGrade = false)
        {
            if (convertToVGrade && App.MyMoonboard.UseVGrade)
            {
                view.Grade = FontGradeToVGrade(view.Grade);
            }

            return view;
        }
        #endregion Public properties
    }
}
