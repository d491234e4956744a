/*
 * Sets an icon and its amount label: amount 3 shows "X3", or "3" when amountWithX is false.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteNumber : MonoBehaviour
{
    public Image m_Image;
    public Text m_Text;

    public void Show(Sprite sprite, int amount, bool amountWithX = true)
    {
        m_Image.sprite = sprite;
        m_Text.text = amountWithX ? string.Format("X{0}", amount) : amount.ToString();
    }
}
