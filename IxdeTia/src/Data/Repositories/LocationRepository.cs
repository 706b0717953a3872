/*
 * Repository for Location rows with pass-through Insert and Update overrides and a delete limited
 * to one hold on one layout.
 */
using IxdeTia.Data.Entities;

namespace IxdeTia.Data.Repositories
{
    public class LocationRepository : BaseRepository<Location>
    {
        public LocationRepository(AppDataContext context) : base(context) { }

        public override void Insert(Location entity)
        {
            base.Insert(entity);
        }

        public override void Update(Location entityToUpdate)
        {
            base.Update(entityToUpdate);
        }

        /// <summary>
        /// Removes only the rows that match both the layout id and the hold id.
        /// </summary>
        public void DeleteByHoldLayout(int holdlayoutId, int holdId)
        {
            Context.CreateCommand("delete from location where holdlayoutId = ? and holdid = ?", holdlayoutId, holdId).ExecuteNonQuery();
        }
    }
}
