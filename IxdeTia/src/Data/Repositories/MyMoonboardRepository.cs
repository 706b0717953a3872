/*
 * Reads board configurations and replaces the holdset links of a user's board.
 */
using System.Collections.Generic;
using System.Linq;
using IxdeTia.Extensions;
using IxdeTia.Data.Entities;
using IxdeTia.Shared;

namespace IxdeTia.Data.Repositories
{
    public class MyMoonboardRepository : BaseRepository<MyMoonboard>
    {
        public MyMoonboardRepository(AppDataContext context) : base(context) { }


        public MoonBoardConfiguration GetConfiguration(int Id)
        {
            // Looks up by the configuration's own Id, which is supplied rather than generated.
            return App.Workunit.BaseRepository<MoonBoardConfiguration>().FindBySql("select * from moonboardconfiguration where id = ? limit 1", Id);
        }


        public void AddHoldsets(IEnumerable<int> ids, int myMoonBoardId)
        {
            // Every link row is deleted, for all boards, before the new rows are inserted. With
            // empty ids the table ends up empty, and duplicate ids insert duplicate rows.
            if (App.Workunit.BaseRepository<HoldsetToMyMoonBoard>().GetAll().Count > 0)
                App.Workunit.Context.DeleteAll<HoldsetToMyMoonBoard>();

            ids.ForEach(it =>
            {
                HoldsetToMyMoonBoard hs = new HoldsetToMyMoonBoard()
                {
                    HoldSetId = it,
                    MyMoonBoardId = myMoonBoardId
                };
                App.Workunit.BaseRepository<HoldsetToMyMoonBoard>().Insert(hs);
            });
        }
        
    }
}
