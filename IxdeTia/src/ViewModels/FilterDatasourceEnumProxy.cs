namespace IxdeTia.ViewModels
{
    /// <summary>
    /// Names for ProblemsViewModel.DataSourceFilter values as seen from other view models.
    /// </summary>
    public static class FilterDatasourceEnumProxy
    {
        /// <summary>
        /// The board shows all problems rather than the bookmarked ones.
        /// </summary>
        public const ProblemsViewModel.DataSourceFilter All = ProblemsViewModel.DataSourceFilter.Problems;
    }
}
