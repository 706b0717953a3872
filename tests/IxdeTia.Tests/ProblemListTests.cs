/*
 * Checks that ProblemsDataSource's search, filter and sort reach a
 * VirtualizingObservableCollection built over ProblemViewSource and a PaginationManager as the
 * problem list builds it. It also checks that a saved grade range comes back over the full range
 * shown after a reset.
 */
using System.Linq;
using AlphaChiTech.Virtualization;
using AlphaChiTech.Virtualization.Pageing;
using IxdeTia.DataSources;
using IxdeTia.DataViews;
using IxdeTia.Shared;
using IxdeTia.ViewSources;
using Xunit;

namespace IxdeTia.Tests
{
    public class ProblemListTests
    {
        [Fact]
        public void ProblemsComeThroughTheVirtualizingListInTheFilterAndOrderAsked()
        {
            // The shared "list test" prefix lets the search keep only these three problems out of
            // the shared database.
            TestData.AddProblem(701, "list test easy", "6A", benchmark: true);
            TestData.AddProblem(702, "list test hard", "7B", benchmark: true);
            TestData.AddProblem(703, "list test other", "7A");
            var source = ProblemsDataSource.Instance;
            source.ResetFilters();
            source.ProblemSearch("list test");
            source.FilterBy = Filter.Benchmark;
            source.SortBy = Sort.Hardest;

            // As ProblemsViewModel builds its problem list.
            var list = new VirtualizingObservableCollection<ProblemView>(new PaginationManager<ProblemView>(new ProblemViewSource(), null, null, 30, 100));

            Assert.Equal(2, list.Count);
            // Benchmarks only, hardest first: 7B, then 6A; the non-benchmark 7A is left out.
            Assert.Equal(new[] { "LIST TEST HARD", "LIST TEST EASY" }, list.Select(p => p.Name));

            source.FilterBy = Filter.None;
            source.SortBy = Sort.Easiest;
            // After Clear the list is read afresh under the new settings, easiest first: 6A, 7A,
            // 7B.
            list.Clear();
            Assert.Equal(new[] { "LIST TEST EASY", "LIST TEST OTHER", "LIST TEST HARD" }, list.Select(p => p.Name));

            // A stored grade range comes back though the range shown is the full one, as after the filters' reset.
            source.LowGrade = 1;
            source.HighGrade = 3;
            source.SaveFilterState();
            source.LowGrade = 0;
            source.HighGrade = GradeView.All.Count - 1;
            source.LoadFilterState();
            Assert.Equal((1, 3), (source.LowGrade, source.HighGrade));
            // Filters are reset so that later tests on the shared source start from the defaults.
            source.ResetFilters();
        }
    }
}
