/*
 * Medal counter shown as current/limit, with the limit read from Globals in SetCount. At or above
 * the limit, the effect is shown and the text turns to limitColor. Changes are tweened through
 * MedalUpdateCallBack, which keeps the limit suffix.
 */
using UnityEngine;
using UnityEngine.UI;
public class TopMedalController : TopIconController
{    
    public GameObject medalEffect;  //奖章特效
    public Color normalColor = new Color(200f / 255f, 67f / 255f, 31f / 255f);  //常态文本颜色
    public Color limitColor = new Color(248f / 255f, 0, 0);  //当达到奖章最大数量的文本颜色


    private int _currMedal;  //当前奖章数量
    private int _ownMedalLimit;  //最大奖章

    public override void SetCount(int count)
    {
        _currMedal = count;
        // The limit is re-read on each SetCount; OnMedal and the tween text use this cached value.
        _ownMedalLimit = Singleton<Globals>.Instance.V.ownMedalLimit;
        this.CountText.text = _currMedal.ToString() + "/" + _ownMedalLimit.ToString();
        this.UpdateMedalEffect();
    }

    public void OnMedal()
    {
        string _content = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(EnumTextKey.ui_medal_tip), _ownMedalLimit);
        TipText.Create(TipType.Down, _content, m_TipNode ? m_TipNode.transform.position : gameObject.transform.position);
    }

    public override void ShowTextAnimation(int to)
    {
        // An unchanged value does nothing, unlike the base class, which tweens anyway.
        if (to == _currMedal) {
            return;
        }
        AnimMedal(_currMedal, to);
        this.ShowAnimation(to < _currMedal);
        this._currMedal = to;
        this.UpdateMedalEffect();
    }
    
    private void UpdateMedalEffect() {
        // Example: with limit 10, a count of 10 shows the effect and the limit color, and 9
        // restores the normal color.
        medalEffect.gameObject.SetActive(_currMedal >= _ownMedalLimit);
        CountText.color = _currMedal >= _ownMedalLimit ? limitColor : normalColor;
    }

    private void AnimMedal(int from,int to){
        iTween.ValueTo(gameObject,
            iTween.Hash(
                "from", from, 
                "to", to,
                "time",0.3f,
                "onupdatetarget", gameObject,
                "onupdate","MedalUpdateCallBack"
            ));
    }
    void MedalUpdateCallBack(int value){
        CountText.text = value.ToString() + "/" + _ownMedalLimit.ToString();
    }
}
