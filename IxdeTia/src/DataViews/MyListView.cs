/*
 * Presents a saved problem list as an observable collection of ProblemView items and persists it
 * through App.Workunit. Setting Id to a positive value queries the linked problems, filtered to
 * the current board's holdsetup and configuration, and appends them. FromEntity and the insert
 * branch of Update therefore fill the collection as a side effect. The add and remove methods
 * change the link table and the in-memory items together, while the static members query by list
 * id alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxdeTia.UI;
using IxdeTia.Extensions;
using IxdeTia.Helpers;
using IxdeTia.Data.Entities;
using IxdeTia.Shared;
using Newtonsoft.Json;
using System.Collections.ObjectModel;

namespace IxdeTia.DataViews
{
	public class MyListView : ObservableCollection<ProblemView>, IExpandable
	{
		/// <summary>
		/// Filled once, on the first read of All; nothing in this class clears it afterwards.
		/// </summary>
		private static List<string> all;

		public MyListView()
		{
		}

		public MyListView(IEnumerable<ProblemView> items) : base(items) 
		{
		}

        public State State { get; set; }
        public string Color { get; set; }
        public int HoldsetupId { get; set; }
        public int ConfigurationId { get; set; }
        public bool IsExpanded { get; set; }

		private int id;
		public int Id
		{ 
			get { return id; }
			// Existing items are kept, so each positive assignment appends another query's
			// results; zero or less only stores the value.
			set {
				id = value;
				if(id > 0)
					GetProblems();				
			}
		}
		public string Name { get; set; }
        public string Description { get; set; }

		public static List<string> All 
		{
			get 
			{
				if(all.IsNull()) {
					all = new List<string>();
					App.Workunit.MyListRepository.GetAll().ForEach(it => all.Add(it.Description));
				}
				return all;
			}
		}

		/// <summary>
		/// Placeholders bind in order: list id, holdsetup id, configuration id. Rows come back
		/// newest apiid first, and each view's owner is the passed list, which is null when called
		/// from the static GetProblems.
		/// </summary>
		private static IEnumerable<ProblemView> GetProblemViews(int Id, MyListView view = null)
		{
			var setupSql = DatabaseHelper.GetSetupSql(null);
			var subQueryMyList = "select ProblemId from mylisttoproblem where mylistid = ?";
			var queryMoonBoardConfiguration = " and p.moonboardconfigurationid = ?";

            var query = string.Format("select p.* from problem p {0} inner join ({1}) lp ON p.apiid = lp.ProblemId where p.setupid = ? {2} order by p.apiid desc", setupSql, subQueryMyList, queryMoonBoardConfiguration);

			var result = App.Workunit.Context
				              .Query<Problem>(query, Id, App.MyMoonboard.Holdsetup.Id, App.MyMoonboard.MoonBoardConfigurationId)
				              .Select(it => ProblemView.FromEntity(it, view, App.MyMoonboard.UseVGrade));

			return result;
		}

		private void GetProblems()
		{
			GetProblemViews(Id, this)
				.ForEach(p => base.Add(p));
		}

		/// <summary>
		/// No holdsetup or configuration filter is applied here, unlike GetProblemViews, so linked
		/// problems from every setup are returned.
		/// </summary>
		public static IEnumerable<int> GetAllProblemIds(int Id)
		{
			var subQueryMyList = "select p.apiid from problem p inner join mylisttoproblem lp ON p.apiid = lp.ProblemId where lp.mylistid = ?";
			return App.Workunit.Context
				              .Query<ApiIdView>(subQueryMyList, Id)
				              .Select(it => it.ApiId);
		}

		public static IEnumerable<ProblemView> GetProblems(int Id)
		{
			return GetProblemViews(Id);
		}

		/// <summary>
		/// Name must be non-null because it is upper-cased. After Insert, the repository-assigned
		/// entity.Id goes back through the Id setter, which then loads the linked problems.
		/// </summary>
		public void Update()
		{
			var entity = Id == 0 ? null : App.Workunit.MyListRepository.First(it => it.Id == Id);
			if(entity.IsNull())
				entity = new MyList();

			entity.HoldsetupId = this.HoldsetupId;
            entity.ConfigurationId = this.ConfigurationId;
            entity.Name = this.Name.ToUpper();
            entity.Description = this.Description;
            entity.State = this.State;

			if(entity.Id > 0)
				App.Workunit.MyListRepository.Update(entity);
			else {
				App.Workunit.MyListRepository.Insert(entity);
				Id = entity.Id;
			}
        }

		/// <summary>
		/// Returns true when the link already existed and nothing changed; returns false after
		/// inserting the link row and adding a clone owned by this list.
		/// </summary>
		public bool AddProblem(ProblemView view)
		{
			var exists = App.Workunit.MyListRepository.ProblemExists(Id, view.ApiId);

			if(!exists)
			{
                var myListToProblem = new MyListToProblem { 
                    MyListId = Id,
                    ProblemId = view.ApiId
                };

				App.Workunit.Context.Insert(myListToProblem);

                var clone = ProblemView.CloneFromView(view, App.MyMoonboard.UseVGrade, excludeId: false);
                clone.MyList = this;

				this.Add(clone);
			}
			return exists;
		}

		/// <summary>
		/// Unlike AddProblem, the duplicate check scans only the in-memory items by view Id rather
		/// than the link table.
		/// </summary>
		public bool AddProblemAtBegining(ProblemView view)
		{
			var exists = this.Items.FirstOrDefault(it => it.Id == view.Id).IsNotNull();

			if(!exists)
			{
                var myListToProblem = new MyListToProblem { 
                    MyListId = Id,
                    ProblemId = view.ApiId
                };

				App.Workunit.Context.Insert(myListToProblem);
                var clone = ProblemView.CloneFromView(view, App.MyMoonboard.UseVGrade, excludeId: false);
                clone.MyList = this;

				this.Insert(0, clone);
			}
			return exists;
		}

		public void RemoveProblem(ProblemView view)
		{
			App.Workunit.Context.CreateCommand(
				"delete from MyListToProblem where MyListId = ? and problemId = ?", id, view.ApiId
			).ExecuteNonQuery();

			this.Remove(view);
		}

		public void RemoveProblem(Func<ProblemView, bool> filter)
		{
			var problem = this.Items.FirstOrDefault(filter);
			if(problem.IsNotNull())
				RemoveProblem(problem);
		}

		/// <summary>
		/// Also false when a non-deleted list with the same lower-cased name exists for the current
		/// holdsetup ApiId and configuration.
		/// </summary>
		[JsonIgnore()]
		public bool IsValid
		{
			get
			{
				return Name.IsNotEmpty() 
					&& Name.Trim().IsNotEmpty() 
					&& Name.Equals(AppSettings.RecentProblemListName, StringComparison.OrdinalIgnoreCase).IsFalse()
					&& App.Workunit.MyListRepository.FindBySql("select * from mylist where lower(name) = ? and state != ? and HoldsetupId = ? and configurationid = ?", Name.ToLower(), State.Deleted, App.MyMoonboard.Holdsetup.ApiId, App.MyMoonboard.MoonBoardConfigurationId).IsNull();
			}
		}

		/// <summary>
		/// Keeps a saved list only if its first problem has a positive configuration id, storing
		/// that id and resetting State to Notset; otherwise the list is deleted. A null or unsaved
		/// list is ignored.
		/// </summary>
		public static void SaveConfiguration(MyList list)
		{
			if(list?.Id > 0)
			{
				var problem = GetProblems(list.Id).FirstOrDefault();
				if(problem.IsNotNull() && problem.MoonBoardConfigurationId > 0)
				{
					list.ConfigurationId = problem.MoonBoardConfigurationId;
					list.State = State.Notset;
					App.Workunit.MyListRepository.Update(list);
				}
				else App.Workunit.MyListRepository.Delete(list.Id);
			}
		}

		/// <summary>
		/// Id is set first in the initializer, so problems load before the other properties are
		/// assigned; Description and State are not copied.
		/// </summary>
		public static MyListView FromEntity(MyList myList)
		{
			if(myList.IsNull()) return null;

			var result = new MyListView
			{
				Id = myList.Id,
				HoldsetupId = myList.HoldsetupId,
                ConfigurationId = myList.ConfigurationId,
                Name = myList.Name
			};

			return result;
		}
	}
}
