/*
 * Repository for Climber rows with only the inherited generic operations.
 */
using IxdeTia.Data.Entities;

namespace IxdeTia.Data.Repositories
{
    public class ClimberRepository : BaseRepository<Climber>
    {
        public ClimberRepository(AppDataContext context) : base(context) { }
    }
}
