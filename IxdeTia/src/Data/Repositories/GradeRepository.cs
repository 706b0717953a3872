/*
 * Repository for Grade rows; the Insert and Update overrides pass straight to the base versions
 * with nothing added.
 */
using IxdeTia.Data.Entities;

namespace IxdeTia.Data.Repositories
{
    public class GradeRepository : BaseRepository<Grade>
    {
        public GradeRepository(AppDataContext context) : base(context) { }

        public override void Insert(Grade entity)
        {
            base.Insert(entity);
        }

        public override void Update(Grade entityToUpdate)
        {
            base.Update(entityToUpdate);
        }
    }
}
