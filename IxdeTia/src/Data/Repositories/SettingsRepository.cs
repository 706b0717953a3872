/*
 * Repository for settings rows that adds nothing to the base repository.
 */
using IxdeTia.Data.Entities;

namespace IxdeTia.Data.Repositories
{
    public class SettingsRepository : BaseRepository<Settings>
    {
        public SettingsRepository(AppDataContext context) : base(context) { }
    }
}
