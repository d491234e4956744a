/*
 * Sets the result line to "+N label" when coins is positive and to the label alone otherwise, and
 * keeps a callback. AnimBeginDrop plays the coin sound; PlayEnd runs the callback once and clears
 * it, so a second call does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSuccessCoinEffectController : MonoBehaviour
{
    public Text m_Text;
    private System.Action _playEndCallback;

    public void Play(int coins, EnumTextKey dspKey, System.Action playEndCallback = null)
    {
        _playEndCallback = playEndCallback;
        var restring = string.Format(Singleton<LanguageManager>.Instance.GetStringByKey(dspKey));
        if (coins > 0)
        {
            m_Text.text = string.Format("+{0} {1}", coins, restring);
        }
        else
        {
            m_Text.text = restring;
        }
    }

    public void AnimBeginDrop()
    {
        SingletonPersistent<SoundManager>.Instance.PlayEffectMusic(EnumAudioKey.snd_CoinCombo);
    }

    public void PlayEnd()
    {
        if (_playEndCallback != null)
            _playEndCallback();
        _playEndCallback = null;
    }
}
