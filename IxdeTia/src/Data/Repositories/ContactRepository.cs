/*
 * Repository for MoonBoardUser rows that adds a bulk delete emptying the whole moonboarduser
 * table.
 */
using IxdeTia.Data.Entities;

namespace IxdeTia.Data.Repositories
{
    public class ContactRepository : BaseRepository<MoonBoardUser>
    {
        public ContactRepository(AppDataContext context) : base(context) { }

        public void DeleteAll()
        {
            Context.CreateCommand("delete from moonboarduser").ExecuteNonQuery();
        }
    }
}
