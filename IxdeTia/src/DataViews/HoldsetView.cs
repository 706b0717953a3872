/*
 * View models for hold setups and holdsets. HoldsetupView carries a setup's layout, description,
 * holdsets and board configurations, and can leave its holdsets out of JSON through Newtonsoft's
 * ShouldSerialize convention. HoldsetView lists holdsets from the local repository and orders and
 * matches them by Description alone.
 */
using System;
using System.Collections.Generic;
using IxdeTia.Data.Entities;
using IxdeTia.Extensions;
using Newtonsoft.Json;

namespace IxdeTia.DataViews
{
    public class HoldsetupView : BaseView
    {
        bool includeHoldsetsInSerialization;
        [JsonIgnore]
        public bool IncludeHoldsetsInSerialization
        {
            get { return includeHoldsetsInSerialization; }
            set { includeHoldsetsInSerialization = value; }
        }
        /// <summary>
        /// Holdsets are serialized by default; set IncludeHoldsetsInSerialization to false to omit
        /// them.
        /// </summary>
        public HoldsetupView()
        {
            IncludeHoldsetsInSerialization = true;
        }
        public int HoldLayoutId { get; set; }
        bool allowClimbMethods;
        public bool AllowClimbMethods
        {
            get { return allowClimbMethods; }
            set
            {
                allowClimbMethods = value;
                SetPropertyChanged("AllowClimbMethods");
            }
        }
        public string Description { get; set; }
        public List<HoldsetView> Holdsets { get; set; }
        public List<MoonBoardConfigurationView> MoonBoardConfigurations { get; set; }
        [JsonIgnore]
        public string UniqueHoldsetupImageId
        {
            get
            {
                return AppSettings.HoldsetpViewToUniqueImageId(this, null);
            }
        }
        /// <summary>
        /// Newtonsoft calls this by name before writing Holdsets, so the property is written only
        /// while the flag is true.
        /// </summary>
        public bool ShouldSerializeHoldsets()
        {
            return includeHoldsetsInSerialization;
        }
        /// <summary>
        /// Case-insensitive match of a description against the current board's hold setup; false
        /// when the description is empty or the board has no hold setup.
        /// </summary>
        public static bool EqualsHoldsetup(string description)
        {
            if (description.IsEmpty() || App.MyMoonboard.Holdsetup.IsNull())
                return false;
            return description.Equals(App.MyMoonboard.Holdsetup.Description, StringComparison.OrdinalIgnoreCase);
        }
    }
    public class HoldsetView: BaseView
    {
        public string Description { get; set; }
        public string Color { get; set; }
        public int HoldLayoutId { get; set; }
        public List<HoldView> Holds { get; set; }
        /// <summary>
        /// One list shared by every caller: each read of All empties and refills it, so a list
        /// obtained earlier changes too. Items carry only Id and Description; Color, HoldLayoutId
        /// and Holds stay unset.
        /// </summary>
        static List<HoldsetView> all;
        public static List<HoldsetView> All
        {
            get
            {
                if (all.IsNull())
                {
                    all = new List<HoldsetView>();
                }
                // The list is cleared on each read and refilled from the repository rows.
                all.Clear();
                App.Workunit.HoldsetRepository.GetAll().ForEach(hs =>
                {
                    HoldsetView item = new HoldsetView
                    {
                        Id = hs.Id,
                        Description = hs.Description
                    };
                    all.Add(item);
                });
                return all;
            }
        }
        /// <summary>
        /// Orders by Description with culture-sensitive string comparison; a null Description on
        /// this instance throws unless the other's is also null.
        /// </summary>
        public int CompareTo(HoldsetView other)
        {
            if (this.Description == other.Description)
                return 0;
            return this.Description.CompareTo(other.Description);
        }
        public bool Equals(HoldsetView other)
        {
            if (this.Description.Equals(other.Description))
                return true;
            return false;
        }
    }
}
