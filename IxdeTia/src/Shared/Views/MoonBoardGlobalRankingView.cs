/*
 * Leaderboard row for one user; GlobalRankingAsString gets the English ordinal suffix for
 * GlobalRanking from NumberExtensions.Suffix.
 */
using IxdeTia.Extensions;
using System.Diagnostics.CodeAnalysis;

namespace IxdeTia.Shared.Views
{
    public  class MoonBoardGlobalRankingView
    {   
        public string Id { get; set; } 

        public string Nickname { get; set; }

        public string Sex { get; set; }
      
        public int Total { get; set; }

        public int Score { get; set; }

        public long GlobalRanking { get; set; }

        public bool CanShareData { get; set; }


        public string GlobalRankingAsString
        {
            get
            {
                // Returns only the suffix, not the number: 22 gives "nd", while 112 gives "th".
                return  GlobalRanking.Suffix();
            }
        }
    }
}
