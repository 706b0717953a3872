/*
 * Repository for Hold rows with two joined queries: the locations linked to a hold set, and a hold
 * set looked up by id through its holds.
 */
using IxdeTia.DataViews;
using IxdeTia.Data.Entities;
using System.Collections.Generic;

namespace IxdeTia.Data.Repositories
{
    public class HoldRepository : BaseRepository<Hold>
    {
        public HoldRepository(AppDataContext context) : base(context) { }

        public override void Insert(Hold entity)
        {
            base.Insert(entity);
        }

        public override void Update(Hold entityToUpdate)
        {
            base.Update(entityToUpdate);
        }

        /// <summary>
        /// Reads set.Id, so set must not be null; locations come through the holdsetlocation link
        /// table.
        /// </summary>
        public List<Location> Getlocations(HoldSet set)
        {
            return Context.Query<Location>("select * from location l " +
            "inner join holdsetlocation hl on l.id = hl.locationid " +
            "where hl.holdsetid = ?", new object[] { set.Id });
        }

        /// <summary>
        /// Because of the inner join on hold, a hold set with no holds is not found, and the call
        /// returns null.
        /// </summary>
        public HoldSet GetHoldset(int Id)
        {
            return Context.FindWithQuery<HoldSet>("select hs.* from holdset hs " +
            "inner join hold h on hs.id = h.holdsetid " +
            "where hs.id = ?", Id);
        }
    }
}
