/*
 * Repository for Assessment rows that can remove an assessment together with its assessmentproblem
 * link rows in one call.
 */
using IxdeTia.Data.Entities;

namespace IxdeTia.Data.Repositories
{
    public class AssessmentRepository : BaseRepository<Assessment>
    {
        public AssessmentRepository(AppDataContext context) : base(context) { }

        public void DeleteWithProblems(int id)
        {
            var cmd = Context.CreateCommand("delete from assessmentproblem where assessmentid = ?",id);
            cmd.ExecuteNonQuery();
            // The command is reused, so the bound id applies again; link rows go first, then the
            // assessment itself.
            cmd.CommandText = "delete from assessment where id = ?";
            cmd.ExecuteNonQuery();
        }
    }
}
