/**
 * 不同类型的红点
 */

using UnityEngine;
using UnityEngine.UI;

public class RedPointController : MonoBehaviour
{
    public Image newImage;
    public Image numImage;
    public Image pointImage;

    /// <summary>
    /// Shows one of three badges by type. All three are hidden first. New shows the text NEW,
    /// Number shows the count capped at 99 (150 shows 99) and only when above zero, and Point shows
    /// a plain dot. Null data or type None hides the whole object.
    /// </summary>
    public void Show(RedPointData data)
    {
        if (data == null)
        {
            Hide();
            return;
        }

        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        //默认隐藏
        newImage.gameObject.SetActive(false);
        numImage.gameObject.SetActive(false);
        pointImage.gameObject.SetActive(false);
        //根据类型选择显示哪个节点
        switch (data.Type)
        {
            case RedPointType.None:
                Hide();
                break;
            case RedPointType.New:
                newImage.gameObject.SetActive(true);
                UIUtils.SetText(newImage, "NEW");
                break;
            case RedPointType.Number:
                // A count of zero or less leaves the object active but with no badge visible.
                if (data.Num > 0)
                {
                    numImage.gameObject.SetActive(true);
                    int num = (data.Num > 99) ? 99 : data.Num;
                    UIUtils.SetText(numImage, num.ToString());
                }
                break;
            case RedPointType.Point:
                pointImage.gameObject.SetActive(true);
                break;
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}

/// <summary>
/// Carries the badge type and count that Show reads.
/// </summary>
public class RedPointData
{

    /// <summary>
    /// 红点类型
    /// </summary>
    public RedPointType Type { get; set; }

    /// <summary>
    /// 数量
    /// </summary>
    public int Num { get; set; }

}
