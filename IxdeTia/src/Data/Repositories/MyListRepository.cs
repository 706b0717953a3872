/*
 * Manages the user's problem lists and their mylisttoproblem links. Queries for the current board
 * filter on the holdsetup ApiId and configuration id from App.MyMoonboard and skip rows whose
 * state is Deleted, with ifnull treating a missing state as not deleted. The list named by
 * AppSettings.RecentProblemListName is the bookmark list. It is matched case-insensitively by
 * lowering both sides, is left out of GetListNames, and is created on demand by
 * GetOrCreateBookmarkedList.
 */
using IxdeTia.DataViews;
using IxdeTia.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using IxdeTia.Shared;
using IxdeTia.ViewModels;

namespace IxdeTia.Data.Repositories
{
    public class MyListRepository : BaseRepository<Entities.MyList>
    {
        public MyListRepository(AppDataContext context) : base(context) { }

        public List<int> Problems(int Id)
        {
            return App.Workunit.BaseRepository<Entities.MyListToProblem>().GetWithRawSql($"select * from mylisttoproblem where mylistid = {Id}").Select(it => it.ProblemId).ToList();
        }

        public bool ProblemExists(int listId, int apiId)
        {
            int count = Context.CreateCommand("select count(*) from mylisttoproblem where mylistid = ? and problemId = ?", listId, apiId).ExecuteScalar<int>();
            return count > 0;
        }


        public void DeleteAll()
        {
            // Links are deleted before lists. The same command runs both statements by swapping
            // its text.
            SQLiteCommand cmd = Context.CreateCommand("delete from mylisttoproblem");
            cmd.ExecuteNonQuery();
            cmd.CommandText = "delete from mylist";
            cmd.ExecuteNonQuery();
        }

        public void DeleteWithProblems(int id)
        {
            SQLiteCommand cmd = Context.CreateCommand("delete from mylisttoproblem where mylistid = ?", id);
            cmd.ExecuteNonQuery();
            // The list row is deleted after its links, with the id written into the SQL text.
            cmd.CommandText = $"delete from mylist where id = {id}";
            cmd.ExecuteNonQuery();
        }

        public void DeleteProblems(int id)
        {
            Context.CreateCommand("delete from mylisttoproblem where mylistid = ?", id).ExecuteNonQuery();
        }


        /// <summary>
        /// Returns the number of MyLists for the current holdsetup
        /// </summary>
        /// <returns></returns>
        public int ListsCount()
        {
            // Unlike GetListNames, this count includes the bookmark list.
            return App.Workunit.MyListRepository.CountWithSql($"select count(*) from mylist where ifnull(state, 0) != {(int)State.Deleted} and HoldsetupId = {App.MyMoonboard.Holdsetup.ApiId} and configurationid = {App.MyMoonboard.MoonBoardConfigurationId}");
        }

        public List<string> GetListNames()
        {
            List<string> names = new List<string>();
            // Sorting uses the stored names under SQLite's default binary comparison, before they
            // are uppercased, so "apple" comes after "Zoo". A null name yields a null entry.
            names.AddRange(App.Workunit.MyListRepository.GetWithRawSql($"select * from mylist where lower(name) != ? and ifnull(state, 0) != ? and HoldsetupId = ? and configurationid = ? order by name ", AppSettings.RecentProblemListName.ToLower(), State.Deleted, App.MyMoonboard.Holdsetup.ApiId, App.MyMoonboard.MoonBoardConfigurationId)
                                                  .Select(it => it.Name?.ToUpper()));
            return names;
        }

        /// <summary>
        /// Unlike GetOrCreateBookmarkedList, this looks for no existing list and does not refresh
        /// the lists view model.
        /// </summary>
        public MyListView CreateBookmarkedList()
        {
            MyListView view = new MyListView()
            {
                Name = AppSettings.RecentProblemListName,
                HoldsetupId = App.MyMoonboard.Holdsetup.ApiId,
                ConfigurationId = App.MyMoonboard.MoonBoardConfigurationId
            };
            view.Update();
            return view;
        }

        public MyListView GetOrCreateBookmarkedList()
        {
            // When several rows match, ordering by id desc picks the newest one.
            Entities.MyList list = FindBySql("select * from mylist where lower(name) = ? and ifnull(state, 0) != ? and HoldsetupId = ? and configurationid = ? order by id desc", AppSettings.RecentProblemListName.ToLower(), State.Deleted, App.MyMoonboard.Holdsetup.ApiId, App.MyMoonboard.MoonBoardConfigurationId);
            if (list.IsNull())
            {
                MyListView view = new MyListView()
                {
                    Name = AppSettings.RecentProblemListName,
                    HoldsetupId = App.MyMoonboard.Holdsetup.ApiId,
                    ConfigurationId = App.MyMoonboard.MoonBoardConfigurationId
                };
                view.Update();
                // Refreshes the lists view model only when App.IsLoaded reports it loaded.
                if (App.IsLoaded<MyListsViewModel>())
                    App.Locator.MyLists.RefreshMyListsFromDb();
                return view;
            }
            return MyListView.FromEntity(list);
        }
    }
}
