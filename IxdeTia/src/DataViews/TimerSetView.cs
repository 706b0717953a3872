/*
 * Models a timer set as an observable list of problem views backed by the problemtotimerset link
 * table, which refers to problems by ApiId. Assigning a positive Id loads the set's problems,
 * sorted by grade text. AddProblem and RemoveProblem change the link table and the list together.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using IxdeTia.UI;
using IxdeTia.Data.Entities;
using IxdeTia.Extensions;

namespace IxdeTia.DataViews
{
    public class TimerSetView : ObservableCollection<ProblemView>, IExpandable
    {
        private int id;
        public TimerSetView() { }
        public TimerSetView(System.Collections.Generic.IEnumerable<ProblemView> items) : base(items)
        { }

        public bool IsExpanded { get; set; }

        /// <summary>
        /// Every positive assignment queries the link table and appends the results; zero or
        /// negative ids are stored without loading.
        /// </summary>
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value; 
                if (id > 0)
                {
                    GetProblems();
                }
            }
        }

        public string Name { get; set; }

        /// <summary>
        /// Joins on p.apiid, so linked problems are found by server id. Each row is built with
        /// default FromEntity options, including logbook data, and tagged with this set.
        /// </summary>
        private void GetProblems()
        {
            var result = App.Workunit.Context.Query<Problem>(
                @"select * from problem p inner join problemtotimerset ts 
ON p.apiid = ts.problemid where ts.setid = ? order by grade asc", Id);

            result.ForEach(
                p =>
                {
                    var view = ProblemView.FromEntity(p);
                    view.BelongsToList = this;
                    Add(view);
                });
        }

        public void Update()
        {
           
        }

        /// <summary>
        /// Duplicates are detected by local Id. The method returns true when the problem was
        /// already present and nothing changed, and false after inserting the link by ApiId and
        /// adding the view.
        /// </summary>
        public bool AddProblem(ProblemView view)
        {
            // check if its already added
            var isDuplicate = Items.FirstOrDefault(it => it.Id == view.Id).IsNotNull();
            if (!isDuplicate)
            {
                var ptts = new ProblemToTimerSet { SetId = Id, ProblemId = view.ApiId };
                App.Workunit.Context.Insert(ptts);
                Add(view);
            }
            return isDuplicate;
            
        }

        /// <summary>
        /// Deletes the link by set id and ApiId first, then removes the view from the observable
        /// list.
        /// </summary>
        public void RemoveProblem(ProblemView view)
        {
            App.Workunit.Context.CreateCommand(
                "delete from problemtotimerset where setid = ? and problemId = ?", id, view.ApiId)
                .ExecuteNonQuery();
            Remove(view);
        }

        /// <summary>
        /// Removes only the first view matching the filter; no match does nothing.
        /// </summary>
        public void RemoveProblem(Func<ProblemView, bool> filter)
        {
            var view = Items.FirstOrDefault(filter);
            if (view.IsNotNull())
            {
                RemoveProblem(view);

            }
        }
    }
}
