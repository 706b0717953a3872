/*
 * Carries one climber's ranking row: id, nickname, total, score and global position.
 */
namespace IxdeTia.DataViews
{
    public class RankingView
    {
        public string Id { get; set; }

        public string Nickname { get; set; }

        public int Total { get; set; }

        public int Score { get; set; }

        public int GlobalRanking { get; set; }
    }
}
