/*
 * Shows one prop: Init stores its id and count, then UpdateUi writes the formatted count and loads
 * the icon from the common atlas. Subclasses can override either step.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JALDATIX.Delivery {
public class PropsItem : MonoBehaviour {
    public Image image;
    public Text numText;
    protected int _propsId;
    protected int _num;

    public virtual void Init(int propsId,int num)
    {
        this._propsId = propsId;
        this._num = num;
        UpdateUi();
    }

    protected virtual void UpdateUi()
    {
        if(numText){
           numText.text = GameUtils.GetPropsCountShowStyle(this._propsId,this._num);
        }
        UpdatePropSprite();
    }

    protected virtual void UpdatePropSprite()
    {
        TableProps  props = TableManager.GetPropsByID(this._propsId);
		string sptName = props.icon;
        // The sprite is assigned in the callback, once the atlas has loaded.
        ResourceManager.LoadCommonAtlas(delegate(UnityEngine.U2D.SpriteAtlas atlas){
            image.sprite = atlas.GetSprite(sptName);
        });
    }
}
}
