/*
 * Fills one recycled leaderboard row with a rank or medal, the player name and score, the icon of
 * the current task type, the reward box for that rank and an avatar. Refresh must run before
 * OpenBox, because it picks the box. OpenBox then plays the box animation, or reports completion
 * at once when the rank has no box, and the end is passed up to the leaderboard controller.
 * Avatars come from the parent's shared sprite cache or from an async load. When there is no fbid,
 * a sprite is chosen from playerId.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldChefItemController : LoopScrollViewExtern.LoopScrollItem
{
    public GameObject SelfNode;
    public GameObject OtherNode;
    public Image Star;
    public Text RankText;
    public Text NameText;
    public Text ScoreText;

    public GameObject SelfRankTextBg;
    public GameObject OtherRankTextBg;

    public GameObject m_Customer;
    public GameObject m_Coin;
    public GameObject m_Food;
    public GameObject m_Level;

    public Image Avatar;

    public Sprite[] StarSprite;
    public WorldChefItemBoxController[] BoxNodes;

    public Sprite[] AvatarSprites;

    private bool m_IsSelf = false;
    private WorldChefItemBoxController m_CurrentBox;
    /// <summary>
    /// Last id requested for this row, so an async load that finishes after the row was reused for
    /// another player is ignored.
    /// </summary>
    private string m_AvatarFbid;

    private WorldchefLeaderBoardController m_Parent;
    
    public void Refresh(ActivityWorldChef activity, LeaderBoardItem info, WorldchefLeaderBoardController parent)
    {
        // Set first, because SetAvata reads the parent's icon cache.
        m_Parent = parent;
        m_IsSelf = info.playerId == Singleton<NetworkManager>.Instance.playerId;
        SelfNode.SetActive(m_IsSelf);
        OtherNode.SetActive(!m_IsSelf);



        SetRank(info.rank);
        SetBox(activity, info.rank);
        SetAvata(info.facebookId, info.playerId);
        
        // Falls back to "player" plus the id when the name is empty.
        NameText.text = !string.IsNullOrEmpty(info.facebookName) ? info.facebookName : "player" + (info.playerId);
        ScoreText.text = (info.score).ToString();

        var ct = activity.CurrTaskType;
        m_Customer.SetActive(ct == ActivityTaskType.ServeCustomer);
        m_Coin.SetActive(ct == ActivityTaskType.GetCoin);
        m_Food.SetActive(ct == ActivityTaskType.ServeFood);
        m_Level.SetActive(ct == ActivityTaskType.PassLevel);
    }

    public void OpenBox(int sorderOrder)
    {
        if (m_CurrentBox != null)
        {
            m_CurrentBox.OpenBox(this, sorderOrder);
        }
        else
        {
            OpenBoxEnd();
        }
    }
    
    public void OpenBoxEnd()
    {
        m_Parent.OpenBoxEnd();
    }
    
    private void SetRank(int rank)
    {
        // rank is 0-based. Ranks 0 to 2 swap the number for a star sprite, but only when exactly
        // three sprites are set.
        RankText.text = (rank + 1).ToString();
        Star.gameObject.SetActive(rank <= 2);
        
        if (rank <= 2 && StarSprite.Length == 3)
        {
            Star.sprite = StarSprite[rank];
            RankText.gameObject.SetActive(false);
            SelfRankTextBg.gameObject.SetActive(false);
            OtherRankTextBg.gameObject.SetActive(false);
        }
        else
        {
            RankText.gameObject.SetActive(true);
            SelfRankTextBg.gameObject.SetActive(true);
            OtherRankTextBg.gameObject.SetActive(true);
        }
    }
    
    private void SetBox(ActivityWorldChef activity, int rank)
    {
        // boxType is a 1-based index into BoxNodes; 0 from the reward table hides every box.
        int boxType = activity.GetChefRewardCfg().GetBoxType(rank);
        m_CurrentBox = null;
        for (var index = 0; index < BoxNodes.Length; index++)
        {
            BoxNodes[index].gameObject.SetActive(index == boxType - 1);
            if (index == boxType - 1)
            {
                // A rank with no box type leaves the row without a current box.
                m_CurrentBox = BoxNodes[index];
            }
        }
    }
    
    private void SetAvata(string fbid, int playerId)
    {
        m_AvatarFbid = fbid;
        if (string.IsNullOrEmpty(fbid))
        {
            RandomAvata(playerId);
        }
        else
        {
            Rect vRect = Avatar.gameObject.GetComponent<RectTransform>().rect;
            int w = Mathf.CeilToInt(vRect.width);
            int h = Mathf.CeilToInt(vRect.height);
            string extraParam = "";
            Sprite sprite = null;
            if (m_Parent.m_IconCache.TryGetValue(fbid, out sprite))
            {
                Avatar.sprite = sprite;
            }
            else
            {
                Singleton<WWWCache>.Instance.LoadAsync(extraParam, fbid, (tag, imageSprite) =>
                {
                    // Dropped if the row was destroyed or now shows a different id.
                    if (this != null && gameObject != null && imageSprite != null && tag == fbid && fbid == m_AvatarFbid)
                    {
                        Avatar.sprite = imageSprite;
                        if (!m_Parent.m_IconCache.ContainsKey(fbid))
                        {
                            m_Parent.m_IconCache.Add(fbid, imageSprite);
                        }
                    }
                });
            }            
        }
    }
    
    private void RandomAvata(int playerId)
    {
        // The same player always gets the same sprite; for example, id 13 with 4 sprites picks
        // index 1.
        var pos = playerId % AvatarSprites.Length;
        Avatar.sprite = AvatarSprites[pos];
    }
}
