/*
 * Carries a saved problem filter between the ProblemFilter table and the filter screen. Rows are
 * found by FilterStateName: GetState reads one or builds an unsaved default, and Update(name)
 * writes this view back under that name, inserting when no row exists. Excluded holdset ids are
 * stored as a comma-separated string and parsed into a list on the way in. HasState tells whether
 * the view came from a stored row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxdeTia.Data.Entities;
using IxdeTia.UI;
using IxdeTia.Extensions;
using GalaSoft.MvvmLight;

namespace IxdeTia.DataViews
{
	public class ProblemFilterView
	{
		public int Id { get; set; }
		public string SortedBy { get; set; }
		public string MaxGrade { get; set; }
		public string MinGrade { get; set; }
		public string ClimbMethod { get; set; }
		public string LogbookFilter{ get; set; }
		public string SelectedList { get; set; }
        public string Filter { get; set; }
        /// <summary>
        /// Null when the stored string is empty; Update writes null back as an empty string.
        /// </summary>
        public List<int> ExcludedHoldsets { get; set; }
        public string SetbyId { get; set; }
        public string Hold { get; set; }
        public bool ExcludeMyRepeats { get; set; }

		/// <summary>
		/// Maps every field without any grade conversion. ExcludedHoldsets text such as "3,7"
		/// becomes [3, 7], and a non-numeric token makes int.Parse throw.
		/// </summary>
		public static ProblemFilterView FromEntity(ProblemFilter entity)
		{
            var result = new ProblemFilterView() {
                Id = entity.Id,
                Filter = entity.Filter,
                MinGrade = entity.MinGrade,
                MaxGrade = entity.MaxGrade,
                SetbyId = entity.SetbyId,
                ExcludeMyRepeats = entity.ExcludeMyRepeats,
                SortedBy = entity.SortedBy,
                Hold = entity.Hold,
                ClimbMethod = entity.ClimbMethod,
                LogbookFilter = entity.LogbookFilter,
                SelectedList = entity.SelectedList,
            };

            if (entity.ExcludedHoldsets.IsNotEmpty()) {
                result.ExcludedHoldsets = new List<int>(
                    entity.ExcludedHoldsets.Split(',').Select(it => int.Parse(it))
                );
            }

            return result;
		}

		public static ProblemFilterView GetState(string name)
		{
			var entity = App.Workunit.Context
				                    .Table<ProblemFilter>()
				                    .FirstOrDefault(it => it.FilterStateName == name);
			// A missing row yields an entity with Id 0, so the returned view reports HasState
			// false until Update inserts it.
			if(entity.IsNull())
				entity = new ProblemFilter { FilterStateName = name };

            // Conversion needs both bounds to be set. With V grades on, if either bound is not a V
            // grade, both are converted from Font; with V grades off, if either bound is a V
            // grade, both are converted back. The converted values are only returned and are not
            // written to the table.
            if (entity.MinGrade.IsNotEmpty() && entity.MaxGrade.IsNotEmpty()) {
                if (App.MyMoonboard.UseVGrade) {
                    if ((!entity.MinGrade.IsVGrade() || !entity.MaxGrade.IsVGrade())) {
                        entity.MinGrade = GradeView.FontGradeToVGrade(entity.MinGrade);
                        entity.MaxGrade = GradeView.FontGradeToVGrade(entity.MaxGrade);
                    }
                }
                if (App.MyMoonboard.UseVGrade.IsFalse()) {
                    if (entity.MinGrade.IsVGrade() || entity.MaxGrade.IsVGrade()) {
                        entity.MinGrade = GradeView.VGradeToFontGrade(entity.MinGrade);
                        entity.MaxGrade = GradeView.VGradeToFontGrade(entity.MaxGrade);
                    }
                }
            }

			var result = new ProblemFilterView 
			{
				Id = entity.Id,
                Filter = entity.Filter,
                MinGrade = entity.MinGrade,
                MaxGrade = entity.MaxGrade,
                SetbyId = entity.SetbyId,
                ExcludeMyRepeats = entity.ExcludeMyRepeats,
                SortedBy = entity.SortedBy,
                Hold = entity.Hold,
                ClimbMethod = entity.ClimbMethod,
                LogbookFilter = entity.LogbookFilter,
                SelectedList = entity.SelectedList
			};

            if (entity.ExcludedHoldsets.IsNotEmpty()) {
                result.ExcludedHoldsets = new List<int>(
                    entity.ExcludedHoldsets.Split(',').Select(it => int.Parse(it))
                );
            }

			return result;
		}


		public bool HasState { get { return Id > 0; } }

		public void Update(string name)
		{
			var entity = App.Workunit.Context
				                    .Table<ProblemFilter>()
				                    .FirstOrDefault(it => it.FilterStateName == name);
			if(entity.IsNull())
				entity = new ProblemFilter { FilterStateName = name };

            entity.Filter = this.Filter;
            entity.MaxGrade = this.MaxGrade;
            entity.MinGrade = this.MinGrade;
            entity.SetbyId = this.SetbyId;
            entity.ExcludeMyRepeats = this.ExcludeMyRepeats;
            entity.SortedBy = this.SortedBy;
            entity.Hold = this.Hold;
            entity.ClimbMethod = this.ClimbMethod;
            entity.LogbookFilter = this.LogbookFilter;
            entity.SelectedList = this.SelectedList;
            // Turns [3, 7] into "3,7"; a null list gives an empty string, which FromEntity and
            // GetState read back as a null list.
            entity.ExcludedHoldsets = string.Join(",", this.ExcludedHoldsets ?? new List<int>());

			if(entity.Id > 0)
				App.Workunit.Context.Update(entity);
			else {
				App.Workunit.Context.Insert(entity);
				// Copies the id assigned by Insert, so HasState becomes true for this view.
				this.Id = entity.Id;
			}
		}
	}
}
