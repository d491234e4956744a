// Stands in for the game's server: other players' scores put on a leaderboard by a test or an operator.
using System.Collections.Generic;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>Sends a score to a board (activityId/stage) as the device's player named name would (making the player if new).</summary>
        public void AddLeaderboardScore(string deviceId, int activityId, int stage, string name, int score)
        {
            lock (m_Lock)
            {
                Player p = FindOrAddPlayer(deviceId);
                string board = activityId + "/" + stage;
                List<Score> scores;
                if (!m_Boards.TryGetValue(board, out scores))
                {
                    scores = new List<Score>();
                    m_Boards[board] = scores;
                }
                Score s = scores.Find(x => x.Player == p);
                if (s == null)
                {
                    scores.Add(new Score { Player = p, Value = score, Seq = m_NextScore++, Name = name });
                }
                else if (score > s.Value)
                {
                    s.Value = score;
                    s.Seq = m_NextScore++;
                    s.Name = name;
                }
            }
        }
    }
}
