/*
 * Repository over the move table. Insert and Update pass straight to the base, and the delete
 * methods run raw SQL.
 */
using System.Linq;
using IxdeTia.Extensions;
using IxdeTia.DataViews;
using IxdeTia.Shared;
using IxdeTia.Helpers;
using Xamarin.Forms;
using IxdeTia.Data.Repositories;

namespace IxdeTia.Data.Repositories
{
    public class MoveRepository : BaseRepository<Entities.Move>
    {
        public MoveRepository(AppDataContext context) : base(context) { }

        public void DeleteAll()
        {
            Context.CreateCommand("delete from move").ExecuteNonQuery();
        }

        public void DeleteAllByProblemId(int Id)
        {
            // Removes the moves whose Problem_Id equals the given value; ProblemRepository passes
            // a problem's local Id when it builds moves.
            Context.CreateCommand("delete from move where Problem_Id = ?", Id).ExecuteNonQuery();
        }

        public override void Insert(Entities.Move entity)
        {
            base.Insert(entity);
        }

        public override void Update(Entities.Move entityToUpdate)
        {
            base.Update(entityToUpdate);
        }
    }
}
