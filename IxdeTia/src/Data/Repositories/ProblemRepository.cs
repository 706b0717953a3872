/*
 * Stores board problems, with their moves in move and their holdset links in problemtoholdset,
 * keyed by the problem's local Id. First and Find both look up by ApiId. DeleteAll clears all
 * three tables, while DeleteByApiId removes only the problem row.
 */
using System.Linq;
using IxdeTia.Data.Entities;
using IxdeTia.DataViews;
using IxdeTia.Helpers;
using IxdeTia.Extensions;

namespace IxdeTia.Data.Repositories
{
    public class ProblemRepository : BaseRepository<Entities.Problem>
    {
        public ProblemRepository(AppDataContext context) : base(context) { }
        /// <summary>
        /// Runs the same query as Find, but on this repository directly rather than through
        /// App.Workunit.
        /// </summary>
        public Entities.Problem First(int Id)
        {
            return base.FindBySql("select * from problem where apiid = ? limit 1", Id);
        }


        public override void Insert(Entities.Problem entity)
        {
            base.Insert(entity);
        }


        public override void Update(Entities.Problem entityToUpdate)
        {
            base.Update(entityToUpdate);
        }


        public override void Delete(object id)
        {
            base.Delete(id);
        }


        public void DeleteByApiId(int Id)
        {
            Context.CreateCommand("delete from problem where apiid = ?", Id).ExecuteNonQuery();
        }


        public Entities.Problem Find(int Id)
        {
            return App.Workunit.ProblemRepository.FindBySql("select * from problem where apiid = ? limit 1", Id);
        }
    

        public void DeleteAll()
        {
            Context.CreateCommand("delete from problem").ExecuteNonQuery();
            Context.CreateCommand("delete from move").ExecuteNonQuery();
            Context.CreateCommand("delete from problemtoholdset").ExecuteNonQuery();
        }



        public void SaveFromView(ProblemView view)
        {
            Entities.Problem problem = EntityHelper.ProblemViewToProblem(view);
            // The setup is matched by description, and First throws if no loaded setup has that
            // description.
            problem.SetupId = App.Holdsetups.First(it => it.Description == view.Holdsetup.Description).Id;
            // Holdsets are looked up by ApiId so the links store their local Id; this runs before
            // Insert so a missing holdset throws before anything is written.
            var holdsetIds = view.Holdsets.Select(hs => App.Workunit.HoldsetRepository.FindBySql("select * from holdset where apiid = ? limit 1", hs.ApiId).Id).ToList();
            // The moves and links below use problem.Id, so they must come after the Insert.
            Insert(problem);

            view.Moves.ForEach(mv =>
            {
                var move = EntityHelper.MoveViewToMove(mv, problem.Id);
                Context.Insert(move);
            });

            holdsetIds.ForEach(holdsetId =>
            {
                ProblemToHoldSet p2hs = new ProblemToHoldSet() { HoldsetId = holdsetId, ProblemId = problem.Id };
                App.Workunit.Context.Insert(p2hs);
            });
        }

        /// <summary>
        /// Only name, grade and method change; moves and holdset links stay as they were, unlike
        /// MyProblemRepository.UpdateFromView. Nothing happens when no problem has the view's
        /// ApiId.
        /// </summary>
        public void UpdateFromView(ProblemView view)
        {
            Entities.Problem problem = Find(view.ApiId);
            if (problem == null)
                return;
            problem.Name = view.Name;
            problem.Grade = view.Grade;
            problem.Method = view.Method;
            Update(problem);
        }
    }
}
