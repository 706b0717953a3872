/*
 * Repository for HoldSet rows whose join queries resolve hold sets by id list, by board, by setup
 * and by problem, and list the locations of chosen hold sets on one layout. Id lists are turned
 * into one ? placeholder per id, so the values are bound as parameters rather than pasted into the
 * SQL. The narrower queries select only id, description and color, so other HoldSet properties
 * keep their defaults.
 */
using IxdeTia.DataViews;
using IxdeTia.Data.Entities;
using System.Collections.Generic;
using System.Linq;

namespace IxdeTia.Data.Repositories
{
    public class HoldsetRepository : BaseRepository<HoldSet>
    {
        public HoldsetRepository(AppDataContext context) : base(context) { }

        public override void Insert(HoldSet entity)
        {
            base.Insert(entity);
        }

        public override void Update(HoldSet entityToUpdate)
        {
            base.Update(entityToUpdate);
        }

        public List<Location> Getlocations(HoldSet set)
        {
            return Context.Query<Location>("select * from location l " +
            "inner join holdsetlocation hl on l.id = hl.locationid " +
            "where hl.holdsetid = ?", new object[] { set.Id });
        }

        /// <summary>
        /// For Ids {3, 7} the clause becomes in(?,?) with 3 and 7 bound in that order.
        /// </summary>
        public List<HoldSet> FromIds(int[] Ids)
        {
            return Context.Query<HoldSet>("select hs.id, hs.description, hs.color from holdset hs where hs.Id in(" + string.Join(",", Ids.Select(id => "?")) + ")", Ids.Cast<object>().ToArray());
        }

        /// <summary>
        /// Joins through holdsettomymoonboard, so only sets linked to the given board are returned.
        /// </summary>
        public List<HoldSet> ForMyMoonBoard(int Id)
        {
            return Context.Query<HoldSet>("select hs.id, hs.description, hs.color from holdset hs inner join holdsettomymoonboard my on hs.id = my.holdsetid" +
                " where my.mymoonboardid = ?", Id);
        }

        public List<HoldSet> ForHoldsetup(int Id)
        {
            return Context.Query<HoldSet>("select hs.id, hs.description, hs.color from holdset hs inner join holdsettoholdsetup s on hs.id = s.holdsetid" +
                " where s.holdsetupid = ?", Id);
        }

        /// <summary>
        /// Selects every holdset column and hands back the base helper's result.
        /// </summary>
        public IEnumerable<HoldSet> GetHoldsetsForProblem(int Id)
        {
            return GetWithRawSqlAsEnumerable("select h.* from holdset h inner join problemtoholdset ph on h.id = ph.holdsetid where ph.problemid = ?", Id);
        }

        /// <summary>
        /// The layout id is bound first, then the hold set ids in order, matching the placeholder
        /// order in the SQL. For layout 2 and sets {4, 5}, args are [2, 4, 5] against
        /// "l.holdlayoutid = ? and hs.Id in(?,?)". Hold number and set description are aliased to
        /// holdnumber and holdset for mapping onto LocationView.
        /// </summary>
        public List<LocationView> GetlocationsForHoldsets(int holdLayoutId, IEnumerable<int> holdsets)
        {
            // Read once into a list, so the placeholder count and the bound values come from the
            // same pass over the sequence.
            var ids = holdsets.ToList();
            var args = new object[] { holdLayoutId }.Concat(ids.Cast<object>()).ToArray();
            return Context.Query<LocationView>("select l.Id, l.Description, l.direction, l.rotation, h.number as holdnumber, hs.description as holdset from location l inner join hold h on l.holdid = h.id inner join holdset hs on h.holdsetid = hs.id" + 
                $" where l.holdlayoutid = ? and hs.Id in({string.Join(",", ids.Select(id => "?"))})", args);
        }
    }
}
