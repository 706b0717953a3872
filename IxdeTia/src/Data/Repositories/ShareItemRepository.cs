/*
 * Repository for share items whose only addition is DeleteAll, which empties the shareitem table
 * with one SQL statement.
 */
using IxdeTia.Data.Entities;

namespace IxdeTia.Data.Repositories
{
    public class ShareItemRepository : BaseRepository<ShareItem>
    {
        public ShareItemRepository(AppDataContext context) : base(context) { }

        public void DeleteAll()
        {
            Context.CreateCommand("delete from shareitem").ExecuteNonQuery();
        }
    }
}
