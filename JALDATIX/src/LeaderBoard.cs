/*
 * Keeps one activity stage's leaderboard. It uploads the player's score with a bounded chain of
 * retries and fetches the ranking list at most once per timeout window. A score that could not be
 * sent, because the player was offline or the retries ran out, bumps a per-player, per-activity
 * counter in LocalStorage. TryCommitUnCommitScore resends only while that counter is nonzero. A
 * successful upload zeroes the fetch timestamp, so the next GetLeadboardInfo call goes to the
 * server instead of the cache, and CheckOnLine gates both network paths and reports failure
 * through the same callback.
 */
using System.Collections.Generic;

public class LeaderBoard
{
    private int m_ActivityType;
    private int m_Stage;
    /// <summary>
    /// Minimum seconds between two server fetches of the ranking, compared against
    /// Utils.TotalSeconds() minus m_LastGetLeaderboardTime.
    /// </summary>
    private int m_GetLeaderboardTimeout = 60;
    /// <summary>
    /// Time of the last successful fetch in Utils.TotalSeconds() units. At 0, the next fetch runs
    /// as long as TotalSeconds() is at least m_GetLeaderboardTimeout.
    /// </summary>
    private int m_LastGetLeaderboardTime;
    /// <summary>
    /// Player's own rank. It stays -1 until a fetched list contains the player's id, and it keeps
    /// its previous value when a later list does not.
    /// </summary>
    private int m_Rank = -1;
    List<LeaderBoardItem> m_RankList = new List<LeaderBoardItem>();

    public LeaderBoard(int activityType, int stage) 
    {
        m_ActivityType = activityType;
        m_Stage = stage;
    }

    public void SetLeaderboardTimeout(int timeout)
    {
        m_GetLeaderboardTimeout = timeout;
    }

    public void ClearLastGetLeaderboardTime() 
    {
        m_LastGetLeaderboardTime = 0;
    }

    public List<LeaderBoardItem> GetRankList()
    {
        return m_RankList;
    }

    public int GetRank()
    {
        return m_Rank;
    }

    private string UnCommitKey
    {
        get
        {
            // Key combines a fixed prefix, the activity type and the current player id, so
            // counters are kept per player and per activity but are shared by all stages of that
            // activity.
            return string.Format("{0}{1}{2}", @"UnCommitKey", m_ActivityType, Singleton<NetworkManager>.Instance.playerId);
        }
    }

    /// <summary>
    /// Records one more score that failed to reach the server; both failure paths of UpdateScore
    /// call it.
    /// </summary>
    private void AddUnCommit(int count)
    {
        int oldCount = LocalStorage.GetGlobalInt(UnCommitKey);
        oldCount++;
        LocalStorage.SetGlobalInt(UnCommitKey, oldCount);
    }

    private void ClearUnCommit()
    {
        LocalStorage.SetGlobalInt(UnCommitKey, 0);
    }

    private bool IsUnCommit()
    {
        // Defaults to 1 when the key has never been written. A player/activity pair with no stored
        // state therefore counts as having an unsent score, and the first TryCommitUnCommitScore
        // call sends.
        return LocalStorage.GetGlobalInt(UnCommitKey, 1) > 0;
    }

    /// <summary>
    /// Resends the given score only when a failed send is recorded, and clears the counter only on
    /// success. With nothing pending it reports success at once without any request.
    /// </summary>
    public void TryCommitUnCommitScore(int score, System.Action<bool> callback = null, int retryCount = 3, bool showIndicator = false,bool notifyOffline = false)
    {
        if (IsUnCommit())
        {
            UpdateScore(score, (success) => {
                if (success)
                {
                    ClearUnCommit();
                }

                if (callback != null)
                {
                    callback(success);
                }
            }, retryCount, showIndicator, notifyOffline);
        }
        else
        {
            if (callback != null)
            {
                callback(true);
            }
        }
    }

    /// <summary>
    /// Sends the score, and on an error response or transport error calls itself again with
    /// retryCount minus one. With the default 3 that means sends at 3, 2 and 1, and the call with 0
    /// gives up. Giving up or being offline records an uncommitted score.
    /// </summary>
    public void UpdateScore(int score, System.Action<bool> callback = null, int retryCount = 3, bool showIndicator = false,bool notifyOffline = false)
    {
        if (CheckOnLine(callback, notifyOffline))
        {
            // Retries are exhausted: hide any indicator left from the first attempt, report
            // failure, then record the score as uncommitted.
            if (retryCount <= 0)
            {
                Singleton<UIManager>.Instance.HideIndicator();
                if (callback != null)
                {
                    callback(false); // 次数用尽
                }

                AddUnCommit(1);
                return;
            }

            C2SUpdateLeaderboard request = new C2SUpdateLeaderboard()
            {
                score = score,
                activityId = m_ActivityType,
                stage = m_Stage,
                facebookName = Singleton<JALDATIX.PlayerInfo.PlayerProfileManager>.Instance.Name
            };

            if (showIndicator)
            {
                Singleton<UIManager>.Instance.ShowIndicator();
            }

            Singleton<NetworkManager>.Instance.Send(request, (obj, response) => {
                if (obj.errno == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                {
                    Singleton<UIManager>.Instance.HideIndicator();
                    //更新排名成功
                    if (callback != null)
                    {
                        callback(true);
                    }
                    // Zeroing the fetch time makes the next GetLeadboardInfo bypass the cache, so
                    // the ranking that includes the new score is loaded.
                    ClearLastGetLeaderboardTime();
                }
                else
                {
                    // Retries drop notifyOffline and showIndicator back to their defaults; the
                    // indicator is hidden on success, when retries run out, or when offline.
                    UpdateScore(score, callback, retryCount - 1);
                }
            }, (errno, desc) => {
                // A transport error uses up a retry the same way an error response does.
                UpdateScore(score, callback, retryCount - 1);
            }, null, null, true, 10);
        }
        else
        {
            // CheckOnLine has already reported false to the callback. Here only the indicator is
            // hidden and the score is queued for TryCommitUnCommitScore.
            Singleton<UIManager>.Instance.HideIndicator();
            AddUnCommit(1);
        }
    }

    /// <summary>
    /// Fetches the ranking list unless the last successful fetch is younger than the timeout; in
    /// that case the cached list stands and the callback gets true. Example with the default 60:
    /// after a fetch at 1000, a call at 1030 gives 30 &lt; 60 and uses the cache, while a call at
    /// 1060 refetches. When offline, the offline notice is requested and the callback gets false.
    /// </summary>
    public void GetLeadboardInfo(System.Action<bool> callback = null)
    {
        if (CheckOnLine(callback, true))
        {
            if (Utils.TotalSeconds() - m_LastGetLeaderboardTime >= m_GetLeaderboardTimeout)
            {
                C2SGetLeaderboard request = new C2SGetLeaderboard()
                {
                    activityId = m_ActivityType,
                    stage = m_Stage
                };
                
                Singleton<UIManager>.Instance.ShowIndicator();

                Singleton<NetworkManager>.Instance.Send(request, (obj, response) => {
                    Singleton<UIManager>.Instance.HideIndicator();
                    int errorNo = obj.errno;
                    S2CGetLeaderboard rep = obj as S2CGetLeaderboard;
                    if (errorNo == Singleton<HttpErrorCode>.Instance.V.SUCCESS)
                    {
                        //申请成功
                        m_LastGetLeaderboardTime = Utils.TotalSeconds();
                        // The timestamp is refreshed only on a successful response, so a failed
                        // fetch can be retried immediately.
                        m_RankList.Clear();
                        m_RankList = rep.data;
                        // Scans the whole list; if the player's id appears more than once, the
                        // last match sets m_Rank.
                        for (int i = 0; i < m_RankList.Count; i++)
                        {
                            if (m_RankList[i].playerId == Singleton<NetworkManager>.Instance.playerId)
                            {
                                m_Rank = m_RankList[i].rank;
                            }
                        }
                    }

                    if (callback != null)
                    {
                        // A non-success errno still reaches the callback, as false, and leaves the
                        // list and rank unchanged.
                        callback(errorNo == Singleton<HttpErrorCode>.Instance.V.SUCCESS);
                    }

                }, (errno, desc) => {
                    Singleton<UIManager>.Instance.HideIndicator();
                    if (callback != null)
                    {
                        callback(false);
                    }
                }, null, null, true, 10);
            }
            else
            {
                if (callback != null)
                {
                    callback(true);
                }
            }
        }
    }

    /// <summary>
    /// Returns false and calls callback(false) when LoginManager reports the player is not online;
    /// notifyOffline is passed through to that check.
    /// </summary>
    private bool CheckOnLine(System.Action<bool> callback, bool notifyOffline)
    {
        if (!Singleton<LoginManager>.Instance.CheckNetAndNotifyOffline(LoginStatus.Online, notifyOffline))
        {
            if (callback != null)
            {
                callback(false);
            }
            return false;
        }
        return true;
    }
}
