/*
 * Energy counter in the top bar, refreshed every frame by Update. Each pass picks one of three
 * states: recovering, with a countdown to the next point; unlimited, showing the time left; or
 * full. Counts that change while recovering are tweened from the previous frame's value. The
 * tween's completion callback clears the flag that otherwise lets the text be written directly.
 */
using UnityEngine;
using UnityEngine.UI;
public class TopEnergyController : TopIconController
{
    public Text m_EnergyText;
    public Text m_EnergyTimeText;
    public GameObject m_EnergyUnlimited;
    public Image m_EnergyCountDownImage;		//倒计时标识
    public Image energyIcon;		//能量图标

    /// <summary>
    /// Energy seen on the previous frame. It is -1 until the first pass, so the very first frame
    /// sets the text without animating.
    /// </summary>
    private int _prevEnergyNum = -1;
    private bool m_IsPlayingEnergyAnimation = false;
    private bool _isPrevUnlimited = false;

    public void UpdateEnergyText()
    {
        EnergyManager _energyMgr = Singleton<EnergyManager>.Instance;
        int energyNum = _energyMgr.GetEnergy();              //倒计时 ：  没有到达非限制时间
        if (!(_energyMgr.IsEnergyFull() || _energyMgr.IsEnergyUnlimit()))
        {
            energyIcon.enabled = true;
            int _leftSec = (int)Singleton<EnergyManager>.Instance.GetRecoverEnergyTime();
            string _leftSecStr = Utils.GetTimeString("%mm:%ss", _leftSec);
            m_EnergyCountDownImage.gameObject.SetActive(true);
            UIUtils.SetText(m_EnergyCountDownImage, _leftSecStr);
            m_EnergyUnlimited.gameObject.SetActive(false);

            // Animates only when the count differs from the last frame. For example, 3 then 4
            // tweens from 3 to 4 over 0.3 s, fires the add trigger and plays the gain sound.
            if (_prevEnergyNum >= 0 && _prevEnergyNum != energyNum)
            {
                m_IsPlayingEnergyAnimation = true;
                ShowTextAnimation(energyNum);
                SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_ResEnergyAdd);
            }
            else if (!m_IsPlayingEnergyAnimation)
            {
                // While a tween runs, direct writes are skipped so they don't overwrite the
                // tweened text.
                m_EnergyText.text = energyNum.ToString() + "/" + Singleton<Globals>.Instance.V.energyMax.ToString();
            }

            if (_isPrevUnlimited) {
                _isPrevUnlimited = false;
            }
        }
        else if (_energyMgr.IsEnergyUnlimit())  // 当前属于非限制时间
        {
            energyIcon.enabled = false;
            int _leftSec = (int)Singleton<EnergyManager>.Instance.GetEnergyUnlimitLeft();
            string _leftSecStr = Utils.GetTimeString("%mm:%ss", _leftSec);
            m_EnergyTimeText.text = _leftSecStr;

            // 如果上次不是限制时间，则切换到该状态
            if (!_isPrevUnlimited) {
                // The nodes are switched only when entering the unlimited state, not on every
                // frame.
                m_EnergyCountDownImage.gameObject.SetActive(false);
                m_EnergyUnlimited.gameObject.SetActive(true);
            }
            _isPrevUnlimited = true;
        }
        else if (_energyMgr.IsEnergyFull())   // 补满了
        {
            energyIcon.enabled = true;
            m_EnergyCountDownImage.gameObject.SetActive(false);
            m_EnergyText.text = energyNum.ToString() + "/" + Singleton<Globals>.Instance.V.energyMax.ToString();
            m_EnergyUnlimited.SetActive(Singleton<EnergyManager>.Instance.IsEnergyUnlimit());
            if (_isPrevUnlimited)
            {
                _isPrevUnlimited = false;
            }
        }

        // Stored after ShowTextAnimation has read the old value as the tween's starting point.
        _prevEnergyNum = Singleton<EnergyManager>.Instance.GetEnergy();
    }

    public override void ShowTextAnimation(int to)
    {
        if (to != _prevEnergyNum)
        {
            ShowAnimation(to < _prevEnergyNum);
        }

        // iTween calls EnergyUpdateCallBack and EnergyUpdateEnd by name, so renaming them stops
        // the text updates and leaves the animation flag set.
        iTween.ValueTo(gameObject,
            iTween.Hash(
                "from", _prevEnergyNum,
                "to", to,
                "time", 0.3f,
                "onupdatetarget", gameObject,
                "onupdate", "EnergyUpdateCallBack",
                "oncomplete", "EnergyUpdateEnd"
            ));
    }

    /// <summary>
    /// Refresh this instance.
    /// </summary>
    public override void Refresh()
    {
        UpdateEnergyText();
    }

    void EnergyUpdateCallBack(int value)
    {
        m_EnergyText.text = value.ToString() + "/" + Singleton<Globals>.Instance.V.energyMax.ToString();
    }

    void EnergyUpdateEnd()
    {
        m_IsPlayingEnergyAnimation = false;
    }

    void Update()
    {
        UpdateEnergyText();
    }

}
