/*
 * Stores user-made problems, with their moves in myproblemmove and their holdset links in
 * myproblemtoholdset, both keyed by the problem's local Id. Find(int) looks up by ApiId, and
 * Find(string) by name within the current configuration. Deleting removes the problem together
 * with its moves and links. Saving or updating from a view resolves the holdset ids first, then
 * writes the problem, then its moves and links.
 */
using System.Linq;
using IxdeTia.Extensions;
using IxdeTia.Data.Entities;
using IxdeTia.DataViews;
using IxdeTia.Helpers;

namespace IxdeTia.Data.Repositories
{
    public class MyProblemRepository : BaseRepository<MyProblem>
    {
        public MyProblemRepository(AppDataContext context) : base(context) { }

        public override void Insert(MyProblem entity)
        {
            base.Insert(entity);
        }

        public override void Update(MyProblem entityToUpdate)
        {
            base.Update(entityToUpdate);
        }


        public override void Delete(object id)
        {
            base.Delete(id);
        }

        public MyProblem Find(int apiId)
        {
            return App.Workunit.MyProblemRepository.FindBySql("select * from myproblem where apiid = ? limit 1", apiId);
        }


        public MyProblem Find(string name)
        {
            return App.Workunit.MyProblemRepository.FindBySql("select * from myproblem where name = ? and moonboardconfigurationid = ? limit 1", name, App.MyMoonboard.MoonBoardConfigurationId);
        }



        public void DeleteAll()
        {
            Context.CreateCommand("delete from myproblem").ExecuteNonQuery();
            Context.CreateCommand("delete from myproblemmove").ExecuteNonQuery();
            Context.CreateCommand("delete from myproblemtoholdset").ExecuteNonQuery();
        }


        /// <summary>
        /// A call with an int argument binds to this overload rather than Delete(object), because
        /// int is an exact match. It takes the local Id, not the ApiId.
        /// </summary>
        public void Delete(int Id)
        {
            Context.CreateCommand("delete from myproblem where id = ?", Id).ExecuteNonQuery();
            Context.CreateCommand("delete from myproblemmove where problem_id = ?", Id).ExecuteNonQuery();
            Context.CreateCommand("delete from myproblemtoholdset where problemid = ?", Id).ExecuteNonQuery();
        }


        /// <summary>
        /// Leaves the problem row in place so that its moves and links can be rewritten.
        /// </summary>
        public void DeleteMovesAndHoldsets(int Id)
        {
            Context.CreateCommand("delete from myproblemmove where problem_id = ?", Id).ExecuteNonQuery();
            Context.CreateCommand("delete from myproblemtoholdset where problemid = ?", Id).ExecuteNonQuery();
        }


        public void SaveFromView(ProblemView view)
        {
            MyProblem myProblem = EntityHelper.ProblemViewToMyProblem(view);
            // The setup is matched by description, and First throws if no loaded setup has that
            // description, before anything is written.
            myProblem.SetupId = App.Holdsetups.First(it => it.Description == view.Holdsetup.Description).Id;
            // Holdsets are looked up by ApiId so the links store their local Id; this runs before
            // Insert so a missing holdset throws before anything is written.
            var holdsetIds = view.Holdsets.Select(hs => App.Workunit.HoldsetRepository.FindBySql("select * from holdset where apiid = ? limit 1", hs.ApiId).Id).ToList();
            // The moves and links below use myProblem.Id, so they must come after the Insert.
            Insert(myProblem);

            view.Moves.ForEach(mv =>
            {
                MyProblemMove move = EntityHelper.MoveViewToMyProblemMove(mv, myProblem.Id);
                Context.Insert(move);
            });

            holdsetIds.ForEach(holdsetId =>
            {
                MyProblemToHoldSet p2hs = new MyProblemToHoldSet() { HoldsetId = holdsetId, ProblemId = myProblem.Id };
                App.Workunit.Context.Insert(p2hs);
            });
        }


        public void UpdateFromView(ProblemView view)
        {
            // Looks up by ApiId; when no row matches, nothing changes.
            MyProblem problem = Find(view.ApiId);
            if (problem.IsNotNull())
            {
                // Resolved before the delete, so a missing holdset throws while the old moves and
                // links are still in place.
                var holdsetIds = view.Holdsets.Select(hs => App.Workunit.HoldsetRepository.FindBySql("select * from holdset where apiid = ? limit 1", hs.ApiId).Id).ToList();
                DeleteMovesAndHoldsets(problem.Id);
                problem.Name = view.Name;
                problem.Grade = view.Grade;
                problem.Method = view.Method;
                // SetupId keeps its old value; only name, grade and method change.
                Update(problem);
                view.Moves.ForEach(mv =>
                {
                    MyProblemMove move = EntityHelper.MoveViewToMyProblemMove(mv, problem.Id);
                    Context.Insert(move);
                });

                holdsetIds.ForEach(holdsetId =>
                {
                    MyProblemToHoldSet p2hs = new MyProblemToHoldSet() { HoldsetId = holdsetId, ProblemId = problem.Id };
                    App.Workunit.Context.Insert(p2hs);
                });
            }
        }
    }
}
