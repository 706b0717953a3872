/*
 * Holds the user's board settings for binding and writes them back to the board record that Update
 * reads with First(). Holdsets and Locations are recomputed from the holdset repository on every
 * read rather than stored, and Locations depends on both Holdsets and Holdsetup. Name,
 * MoonBoardConfigurationId and Holdsetup raise change notifications; Id and the plain flags do
 * not.
 */
using System.Linq;
using System.Collections.Generic;
using IxdeTia.Data.Entities;
using IxdeTia.Extensions;
using GalaSoft.MvvmLight;

namespace IxdeTia.DataViews
{
	public class MyMoonboardView : BaseView
	{
		private int moonBoardConfigurationId;
		private string name;
		private int id;
		private List<HoldsetView> holdsets;
        private HoldsetupView holdsetup;

		public override int Id { get { return id; } set { id = value; }}
		public string Name { get { return name; } set { SetPropertyChanged(ref this.name, value); }}
        public MoonBoardConfigurationView MoonBoardConfiguration {
            get {
                if(MoonBoardConfigurationId > 0) {
                    var conf = App.Workunit.MyMoonboardRepository.GetConfiguration(App.MyMoonboard.MoonBoardConfigurationId);
                    if(conf.IsNotNull())
                        return MoonBoardConfigurationView.FromEntity(conf);
                }
                return null;
            }
        }
		public int MoonBoardConfigurationId 
		{
			get { return moonBoardConfigurationId; }
			set { 
				moonBoardConfigurationId = value;
				SetPropertyChanged("MoonBoardConfigurationId"); 
			}
		}

		/// <summary>
		/// When id is positive, each read queries the repository and replaces the cached list; with
		/// id 0 the last cached value is returned, which starts as null.
		/// </summary>
		public List<HoldsetView> Holdsets
		{ 
			get {
				if(id > 0) {
					var itemHoldsets = App.Workunit.HoldsetRepository.ForMyMoonBoard(id);
					holdsets = itemHoldsets.Select(it => new HoldsetView{
        				Id = it.Id,
						Description = it.Description,
						Color = it.Color
					}).ToList();
				}
				return holdsets;
			}
		}


		public HoldsetupView Holdsetup {
			get { return holdsetup; }
			set { 
				holdsetup = value;
				SetPropertyChanged("Holdsetup");
			}
		}


		/// <summary>
		/// Reads Holdsets, which queries the repository again, and passes those holdset ids
		/// together with Holdsetup's layout id; returns null when Holdsets is null.
		/// </summary>
		public List<LocationView> Locations
		{ 
			get {
				if(Holdsets.IsNotNull()) {
					var holdsetIds = Holdsets.Select(it => it.Id);	
					return App.Workunit.HoldsetRepository.GetlocationsForHoldsets(Holdsetup.HoldLayoutId, holdsetIds);
				}
				return null;
			}
		}

		public string UniqueHoldsetupImageId {
			get {
				return AppSettings.HoldsetpViewToUniqueImageId(Holdsetup, Holdsets);
			}
		}

		public bool LedIsHollow { get; set;}
		public bool UseVGrade { get; set; }
        public bool UseFootHolds { get; set; }
		public int MoonBoardDirectoryId { get; set; }
		
		/// <summary>
		/// A null Holdsetup leaves the stored HoldsetupId unchanged; every other field is
		/// overwritten from this view.
		/// </summary>
		public void Update()
        {
            var entity = App.Workunit.MyMoonboardRepository
					.First();
                
            entity.Name = this.Name;
			entity.MoonBoardConfigurationId = this.MoonBoardConfigurationId;
            entity.UseVGrade = this.UseVGrade;
            entity.UseFootHolds = this.UseFootHolds;
          	if(Holdsetup.IsNotNull())
			{
				entity.HoldsetupId = this.Holdsetup.Id;
			}
            entity.LedIsHollow = this.LedIsHollow;
			entity.MoonBoardDirectoryId = this.MoonBoardDirectoryId;
				
			App.Workunit.MyMoonboardRepository.Update(entity);
        }
	}
}
