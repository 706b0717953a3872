/*
 * Repository for HoldSetup rows that resolves a setup's hold sets and board configurations through
 * link tables. It can also wipe every hold-related table at once.
 */
using IxdeTia.Data.Entities;
using System.Collections.Generic;

namespace IxdeTia.Data.Repositories
{
    public class HoldsetupRepository : BaseRepository<HoldSetup>
    {
        public HoldsetupRepository(AppDataContext context) : base(context) { }

        public override void Insert(HoldSetup entity)
        {
            base.Insert(entity);
        }

        public override void Update(HoldSetup entityToUpdate)
        {
            base.Update(entityToUpdate);
        }

        /// <summary>
        /// select * returns the columns of both joined tables, which are mapped by name onto
        /// HoldSet.
        /// </summary>
        public List<HoldSet> GetHoldsets(HoldSetup setup)
        {
            return Context.Query<HoldSet>("select * from holdset hs inner join HoldsetToHoldSetup hh" +
                " ON hs.id = hh.HoldSetId where hh.HoldSetupId = ?", setup.Id);
        }

        /// <summary>
        /// Although this is a left join, the where clause on mbc.holdsetupid keeps only
        /// configurations linked to this setup.
        /// </summary>
        public List<MoonBoardConfiguration> GetMoonBoardConfigurations(HoldSetup setup)
        {
            return Context.Query<MoonBoardConfiguration>("select * from moonboardconfiguration c " +
                "left join moonboardconfigurationholdsetups mbc ON c.id = mbc.moonboardconfigurationid" +
                " where mbc.holdsetupid = ?",setup.Id);
        }

        /// <summary>
        /// Empties setups, sets, their link tables, holds and locations, with one command per
        /// table. The commands are not grouped, so a failure partway leaves the earlier tables
        /// already empty.
        /// </summary>
        public void DeleteAll()
        {
            Context.CreateCommand("delete from holdsetup").ExecuteNonQuery();
            Context.CreateCommand("delete from holdset").ExecuteNonQuery();
            Context.CreateCommand("delete from holdsettoholdsetup").ExecuteNonQuery();
            Context.CreateCommand("delete from problemtoholdset").ExecuteNonQuery();
            Context.CreateCommand("delete from hold").ExecuteNonQuery();
            Context.CreateCommand("delete from holdsettomymoonboard").ExecuteNonQuery();
            Context.CreateCommand("delete from location").ExecuteNonQuery();
            Context.CreateCommand("delete from moonboardconfigurationholdsetups").ExecuteNonQuery();
        }
    }
}
