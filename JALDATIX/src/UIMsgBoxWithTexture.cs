/*
 * Message box that also shows a picture and an optional count. After the base setup, OnOpened
 * needs a UIMsgBoxWithTextureArg and sets its sprite at native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMsgBoxWithTexture : UIMsgBox
{
    public class UIMsgBoxWithTextureArg : UIMsgBoxArg
    {
        public Sprite sprite;
	    public int num;

	    public UIMsgBoxWithTextureArg()
        {
            
        }
    }

    public Image m_Image;
    public Text m_NumText;
    
    protected override void OnOpened(object arg)
    {
        base.OnOpened(arg);

        UIMsgBoxWithTextureArg imgArg = arg as UIMsgBoxWithTextureArg;
        m_Image.sprite = imgArg.sprite;
        m_Image.SetNativeSize();
        
        // Example: num 5 shows "X5"; a count of zero or less hides the count text.
        if (imgArg.num > 0)
        {
            m_NumText.text = string.Format("X{0}", imgArg.num);
        }
        else
        {
            m_NumText.gameObject.SetActive(false);
        }
    }
}
