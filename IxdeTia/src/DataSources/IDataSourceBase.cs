/*
 * Contract for a filtered, sorted and pageable source of items of type T, with a pageable list of
 * setters. Callers set filter values such as grade range, sort, climb method, holdset exclusions
 * and logbook filter, then read results through ApplyFilter or QueryProblems with skip and count.
 * Filter state can be saved, loaded and reset, and FiltersAreDefault reports whether it is at its
 * defaults.
 */
using IxdeTia.DataViews;
using IxdeTia.Moonboard;
using IxdeTia.Shared;
using AlphaChiTech.Virtualization;
using System.Collections.Generic;

namespace IxdeTia.DataSources
{
    public interface IDataSourceBase<T>
    {
        List<int> ExcludeHoldsets { get; set; }
        string SelectedList { get; set; }
        void ApplyFilterByHoldset();
        string LogbookFilter { get; set; }

        string ClimbMethod { get; set; }
        SetterView Setby { get; set; }
        string LastQuery { get; set; }
        string LastSetterQuery { get; set; }
        ProblemFilterView FilterState { get; }
        VirtualizingObservableCollection<SetterView> Setters { get; }
        IEnumerable<SetterView> QuerySetters(int skip, int count);
        int SetterCount { get; }
        int LowGrade { get; set; }
        int HighGrade { get; set; }
        string GetSort();
        IEnumerable<T> ApplyFilter();
        bool ExcludeMyRepeats { get; set; }
        int FindIndex(int Id);
        ProblemView Find(int Id);
        int Count { get; }
        Sort SortBy { get; set; }
        Filter FilterBy { get; set; }

        void ProblemSearch(string query);
        void SetterSearch(string query);
        bool FiltersAreDefault { get; }
        bool DataHasLoaded { get; set; }
        void ResetFilters();
        ProblemFilterView LoadFilterState();
        void SaveFilterState();

        IEnumerable<T> QueryProblems(int skip, int count);
        void ResetDefaultQueries();
    }

}
