/*
 * Plays background music and sound effects through child AudioSource objects owned by a persistent
 * singleton. Init must run first: it creates one background source and ten effect sources and
 * reads the on/off switches from LocalStorage. A play request looks up its key in the audio table,
 * loads the clip through ResourceManager and hands it to PlaySoundWorkClip, which reuses an idle
 * effect source or grows the pool. Each source is renamed to the key it plays, so stop, pause and
 * fade find sources by name. Looping effects are reference counted so they stop only when all
 * callers have stopped them, and Update drives a single fade target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JALDATIX;




public class SoundManager : SingletonPersistent<SoundManager> {

    public delegate void AudioCallback(string audioKey);

    /// <summary>
    /// These are public fields, so a value can be set in the inspector. A value above zero means a
    /// fade is running, and Update sets it back to zero when the fade completes. SetFadeIn and
    /// SetFadeOut overwrite it.
    /// </summary>
    public float m_BgFadeInDuration;
    public float m_BgFadeOutDuration;
    const int INIT_BUFFER_EFFECT = 10;      //预设音乐播放源个数
    /// <summary>
    /// Grows when all sources are busy and a sound is not forced; no shown code removes sources
    /// from it.
    /// </summary>
    List<AudioSource> m_EffectAudioSource = new List<AudioSource>();   //可播放音效列表
    AudioSource m_BgAudioSource;            //背景文乐播放源
    /// <summary>
    /// One target is shared by fade-in and fade-out, and starting either fade replaces it.
    /// </summary>
    AudioSource m_FadeTargetSource;
    /// <summary>
    /// Counts active callers per looping effect key; StopMusic with that key decrements the count
    /// and stops the source only when it reaches zero.
    /// </summary>
    Dictionary<string, int> m_AudioRefs = new Dictionary<string, int>();//循环音效引用计数，计数为0停止
    string m_BackgroundMusic;
    float m_BgFadeInTimer;
    float m_BgFadeOutTimer;
    /// <summary>
    /// Holds keys whose clip load has been requested. A finished load plays only if its key is
    /// still listed, so stopping a key before its load completes cancels it.
    /// </summary>
    List<string> m_AudioWaitPlay = new List<string>();  //正在异步加载的音频队列

    private bool canPlayMusic = true; // 是否能播放背景音乐
    private bool canPlaySound = true; // 是否能播放音效

    private static readonly string KEY_MUSIC_SWITCH_BG = "key_music_switch_bg";
    private static readonly string KEY_MUSIC_SWITCH_EFFECT = "key_music_switch_effect";

    /// <summary>
    /// Persists the switch as 1 or 0 and applies it at once: turning music off stops the background
    /// source, and turning it on replays the last requested background track with looping on.
    /// </summary>
    public bool CanPlayMusic {
        set {
            canPlayMusic = value;
            LocalStorage.SetInt(KEY_MUSIC_SWITCH_BG, canPlayMusic ? 1 : 0);
            if (!canPlayMusic) {
                StopMusic(true);
            } else {
                if (!string.IsNullOrEmpty(m_BackgroundMusic))
                    PlayBackgroundMusic(m_BackgroundMusic, true);
            }
        }
        get { return canPlayMusic; }
    }

    /// <summary>
    /// Turning sound off calls StopMusic(false) with no key, which clears all ref counts and
    /// pending loads and stops every effect source.
    /// </summary>
    public bool CanPlaySound {
        set {
            canPlaySound = value;
            LocalStorage.SetInt(KEY_MUSIC_SWITCH_EFFECT, canPlaySound ? 1 : 0);
            if (!canPlaySound) {
                StopMusic(false);
            }
        }
        get { return canPlaySound; }
    }

    protected override void Awake() {
        base.Awake();
    }

    // Use this for initialization
    void Start() {

    }

    public void Init() {
        //预加载音源
        m_BgAudioSource = Create("BG");
        // Ten effect sources exist before any play, and PlaySoundWorkClip adds more on demand. A
        // missing stored switch reads as 1, so both music and sound default to on.
        for (int i = 0; i < INIT_BUFFER_EFFECT; i++) {
            m_EffectAudioSource.Add(Create("Effect_" + i));
        }
        //获取玩家设置
        canPlayMusic = LocalStorage.GetInt(KEY_MUSIC_SWITCH_BG, 1) > 0;
        canPlaySound = LocalStorage.GetInt(KEY_MUSIC_SWITCH_EFFECT, 1) > 0;
    }

    AudioSource Create(string objName) {
        GameObject go = new GameObject(objName);
        // Sources are children of this persistent object, so they survive scene loads along with
        // it.
        GameObject_Hierarchy.ChangeParent(go, gameObject,true);
        AudioSource source = go.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.volume = 1f;
        return source;
    }

    public void PlayBackgroundMusic(EnumAudioKey soundEnum, bool loop = false, bool forceStopOther = false) {
    	PlayBackgroundMusic(soundEnum.ToString(),loop,forceStopOther);
    }
    /// <summary>
    /// 播放背景音乐
    /// </summary>
    /// <param name="audioKey">播放资源别名</param>
    /// <param name="loop">是否循环</param>
    /// <param name="forceStopOther">是否覆盖其他</param>
    public void PlayBackgroundMusic(string audioKey, bool loop = false, bool forceStopOther = false) {
        // The key is recorded even when music is off, so enabling music later through CanPlayMusic
        // starts this track.
        m_BackgroundMusic = audioKey;

        if (!CanPlayMusic) return;

        // Background music goes through the same table lookup and clip load path as effects.
        PlaySound(audioKey, true, loop, forceStopOther, true);
    }


    public void PlayEffectMusic(EnumAudioKey audioKey, bool loop = false, bool forceStopOther = false, AudioCallback finishCallback = null, float fadeInTime = 0f, bool isAsync = true) {
    	PlayEffectMusic(audioKey.ToString(),loop,forceStopOther,finishCallback,fadeInTime,isAsync);
    }
    /// <summary>
    /// 播放音效
    /// </summary>
    /// <param name="audioKey">播放资源别名</param>
    /// <param name="loop">是否循环</param>
    /// <param name="forceStopOther">是否覆盖其他，没有空闲音频源时占用第一个音频源</param>
    public void PlayEffectMusic(string audioKey, bool loop = false, bool forceStopOther = false, AudioCallback finishCallback = null, float fadeInTime = 0f, bool isAsync = true) {
        // Unlike background music, an effect requested while sound is off is not remembered.
        if (!CanPlaySound) return;
        PlaySound(audioKey, false, loop, forceStopOther, true, finishCallback, fadeInTime, isAsync);
    }

    /// <summary>
    /// 设置某线程静音
    /// </summary>
    /// <param name="isBackground">是否为后台音乐线程</param>
    /// <param name="mute">mute</param>
    public void SetMusicMute(bool isBackground, bool mute) {
        if (isBackground) {
            // Muting leaves sources playing and keeps their clips, unlike StopMusic.
            m_BgAudioSource.mute = mute;
        } else {
            for (int i = 0; i < m_EffectAudioSource.Count; i++) {
                m_EffectAudioSource[i].mute = mute;
            }
        }
    }
    /// <summary>
    /// 设置某线程停止或开启
    /// </summary>
    /// <param name="isBackground">是否为后台音乐线程</param>
    /// <param name="pause">Pause</param>
    /// <param name="actionKey">Action key.</param>
    void SetMusicState(bool isBackground, bool pause, string actionKey = null) {
        if (isBackground) {
            if (pause)
                m_BgAudioSource.Pause();
            else
                m_BgAudioSource.UnPause();
        } else {
            for (int i = 0; i < m_EffectAudioSource.Count; i++) {
                AudioSource assoc = m_EffectAudioSource[i];
                // An empty key affects all effect sources; otherwise only sources renamed to that
                // key match.
                if (string.IsNullOrEmpty(actionKey) || actionKey == assoc.name) {
                    if (pause)
                        assoc.Pause();
                    else
                        assoc.UnPause();
                }
            }
        }
    }

    public void StopAllEffects() {
        for (int i = 0; i < m_EffectAudioSource.Count; i++) {
            AudioSource assoc = m_EffectAudioSource[i];
            // Clearing the clips, ref counts and pending loads means any load still in flight is
            // dropped when it completes. SceneMan calls this before loading a new scene.
            assoc.Stop();
            assoc.clip = null;
        }
        m_AudioRefs.Clear();
        m_AudioWaitPlay.Clear();
    }
    public void StopMusic(bool isBackground = true, string audioKey = null) {
        if (isBackground) {
            m_BgAudioSource.Stop();
            m_BgAudioSource.clip = null;
        } else {
            if (audioKey == null) {//强制停止
                m_AudioRefs.Clear();
                m_AudioWaitPlay.Clear();
            } else {
                // Removes one pending entry for the key, so a load still in flight for it will not
                // play.
                if (m_AudioWaitPlay.Contains(audioKey)) {//还没生成的音效
                    m_AudioWaitPlay.Remove(audioKey);
                }
                // For a counted looping effect, each stop removes one reference and returns early
                // while others remain. With a count of 2, the first stop leaves 1 and returns; the
                // second reaches 0 and falls through to stop the source.
                if (m_AudioRefs.ContainsKey(audioKey)) { //有引用的直接减计数，不查找source
                    if (m_AudioRefs[audioKey] > 0) {
                        --m_AudioRefs[audioKey];
                        if (m_AudioRefs[audioKey] > 0) {
                            return;
                        }
                    }
                }
            }
            //停止对应音频源
            for (int i = 0; i < m_EffectAudioSource.Count; i++) {
                // Stops every source renamed to this key, or all effect sources when no key is
                // given.
                if (string.IsNullOrEmpty(audioKey) || m_EffectAudioSource[i].name == audioKey) {
                    m_EffectAudioSource[i].Stop();
                    m_EffectAudioSource[i].clip = null;
                }
            }
        }

    }

    void Update() {

        // Volume is computed from the timer before it advances, so a fade-in starts at 0; with a
        // duration of 2 and a timer of 1, the volume is 0.5. Fade-in is checked first, so a
        // fade-out waits while a fade-in is running.
        if (m_BgFadeInDuration > 0f) {
            var v = m_BgFadeInTimer / m_BgFadeInDuration;
            m_BgFadeInTimer += Time.deltaTime;
            if (m_BgFadeInTimer >= m_BgFadeInDuration) {
                m_BgFadeInDuration = 0f;
                v = 1f;
                m_FadeTargetSource = null;
            }
            if (m_FadeTargetSource != null) {
                m_FadeTargetSource.volume = v;
            }
        } else if (m_BgFadeOutDuration > 0f) {
            // Volume falls linearly from 1; with a duration of 4 and a timer of 1, it is 0.75.
            var v = 1f - m_BgFadeOutTimer / m_BgFadeOutDuration;
            m_BgFadeOutTimer += Time.deltaTime;
            if (m_BgFadeOutTimer >= m_BgFadeOutDuration) {
                m_BgFadeOutDuration = 0f;
                v = 0f;
                m_FadeTargetSource = null;
            }
            if (m_FadeTargetSource != null) {
                m_FadeTargetSource.volume = v;
            }
        }
    }

    public void SetFadeOut(string audioKey, float fadeOutTime) {
        // A fade-out that is already running is left alone, and this call is ignored.
        if(m_BgFadeOutDuration > 0f)
            return;
        m_BgFadeOutDuration = fadeOutTime;
        m_BgFadeOutTimer = 0f;
        m_FadeTargetSource = null;
        // The background key takes precedence over an effect source with the same name. Otherwise
        // the last effect source named with the key is chosen, and the target stays null if no
        // source matches.
        if (audioKey == m_BackgroundMusic) {
            m_FadeTargetSource = m_BgAudioSource;
        } else {
            for (int i = 0; i < m_EffectAudioSource.Count; i++) {
                if (m_EffectAudioSource[i].name == audioKey) {
                    m_FadeTargetSource = m_EffectAudioSource[i];
                }
            }
        }
    }

    public void SetFadeIn(string audioKey, float fadeInTime) {
        // Ignored while a fade-in is running; the target is chosen the same way as in SetFadeOut.
        if(m_BgFadeInDuration > 0f)
            return;
        m_BgFadeInDuration = fadeInTime;
        m_BgFadeInTimer = 0f;
        m_FadeTargetSource = null;
        if (audioKey == m_BackgroundMusic) {
            m_FadeTargetSource = m_BgAudioSource;
        } else {
            for (int i = 0; i < m_EffectAudioSource.Count; i++) {
                if (m_EffectAudioSource[i].name == audioKey) {
                    m_FadeTargetSource = m_EffectAudioSource[i];
                }
            }
        }
    }

    /// <summary>
    /// 播放某音频
    /// </summary>
    /// <param name="isBackground">是否为后台音频</param>
    /// <param name="workClip">播放对象</param>
    /// <param name="add2WorkList">是否写入当前播放队列</param>
    private bool PlaySoundWorkClip(bool isBackground, SoundWorkClip workClip, bool add2WorkList = false) {
        //1.get source
        AudioSource source = null;
        // The background source is always reused and restarted at full volume.
        if (isBackground) {
            source = m_BgAudioSource;
            source.Stop();
            source.clip = workClip.audioClip;
            source.loop = workClip.isLoop;
            source.Play();
            source.volume = 1f;
            source.name = workClip.audioKey;
        } else
        {
            // Takes the first effect source that is not playing. A paused AudioSource reports
            // isPlaying as false, so a paused source can be taken.
            for (int i = 0; i < m_EffectAudioSource.Count; i++)
            {
                if (!m_EffectAudioSource[i].isPlaying)
                {
                    source = m_EffectAudioSource[i];
                    break;
                }
            }
            if (source == null)
            {
                // Forced sounds take the first source. Other sounds add a new source named after
                // the pool size, such as Effect_10 when ten already exist.
                if (workClip.forceStopOthers)
                {
                    source = m_EffectAudioSource[0];
                }
                else
                {   //没有现成可用音频源，去新生成一个
                    source = Create("Effect_" + m_EffectAudioSource.Count);
                    m_EffectAudioSource.Add(source);
                }
            }

        }

        if (source != null) {
            source.Stop();
            source.clip = workClip.audioClip;
            source.loop = workClip.isLoop;
            source.Play();
            source.volume = 1f;
            // Renaming the source to the key is what lets StopMusic, SetMusicState and the fades
            // find it later.
            source.name = workClip.audioKey;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Carries a loaded clip and its play options from PlaySound to PlaySoundWorkClip.
    /// </summary>
    private class SoundWorkClip {
        public AudioClip audioClip;
        public bool isLoop;
        public bool forceStopOthers;
        public string audioKey;
    }
    /// <summary>
    /// 播放声音
    /// </summary>
    /// <param name="audioKey"> 声音key</param>
    /// <param name="isBackground">背景音乐</param>
    /// <param name="loop">播放模式</param>
    /// <param name="forceStopOther">新声音播放时停止正在播放旧声音</param>
    /// <param name="add2WorkList">加入当前播放队列</param>
    /// <param name="finishCallback">播放完成时的回调</param>
    /// <param name="isAsync">异步加载声音</param>
    private void PlaySound(string audioKey, bool isBackground, bool loop = false, bool forceStopOther = false, bool add2WorkList = false , AudioCallback finishCallback = null, float fadeInTime = 0f, bool isAsync = true) {

    	// Finds the audio table row whose key matches; an unknown key logs an error and plays
    	// nothing.
    	TableAudio table = TableManager.GetAudio((TableAudio item) => {
    		return item.audioKey == audioKey;
    	});
    	if(table == null)
    	{
    		Debug.LogError("Error: audio key NOT found. key = " + audioKey);
    		return;
    	}
    	//先加入等待加载音频列表
    	m_AudioWaitPlay.Add(audioKey);
        // A looping effect whose count is already above zero only gains a reference, and no second
        // source plays it.
        if (!isBackground && loop)
        { //如果是可循环播放的音效，先检查是否正在播放中，播放中直接增加引用计数
            if (m_AudioRefs.ContainsKey(audioKey))
            {
                if (m_AudioRefs[audioKey] > 0)
                { //还在播放，计数加一
                    ++m_AudioRefs[audioKey];
                    return;
                }
            }
        }
        ResourceManager.LoadAudio(table, (AudioClip clip) => {
            if (clip != null) {
                // A key removed by StopMusic or StopAllEffects while loading means the sound was
                // cancelled, so the clip is dropped; each completed load removes one entry.
                if (!m_AudioWaitPlay.Contains(audioKey)) //如果已经在其他线程加载过了，这个就忽略
                    return;
                m_AudioWaitPlay.Remove(audioKey);
                // The first looping play of a key sets its count to 1. A play that finds a
                // positive count, for example after another load for the same key finished first,
                // only increments it.
                if (loop && !isBackground) {    //只有音效可能被多次引用
                    if (m_AudioRefs.ContainsKey(audioKey)) {
                        if (m_AudioRefs[audioKey] > 0) { //还在播放，计数加一，作为保险即使找不到喇叭也不增加计数
                            ++m_AudioRefs[audioKey];
                            return;
                        }
                        m_AudioRefs[audioKey] = 1;
                    }
                    else
                    {
                        m_AudioRefs.Add(audioKey, 1);
                    }
                }
                SoundWorkClip workClip = new SoundWorkClip();
                workClip.audioClip = clip;
                workClip.isLoop = loop;
                workClip.forceStopOthers = forceStopOther;
                workClip.audioKey = audioKey;
                if (PlaySoundWorkClip(isBackground, workClip, true)) {
                    // The finish callback is scheduled only for non-looping sounds, to fire after
                    // the clip's length.
                    if (!loop) {
                        if (finishCallback != null)
                            StartCoroutine(AudioFinishCallback(workClip.audioClip.length, audioKey, finishCallback)); //不需要循环播放的声音
                    }
                }
                // A fade-in starts from volume 0 on the next Update, replacing the full volume set
                // by PlaySoundWorkClip.
                if (fadeInTime > 0f) {
                    SetFadeIn(audioKey, fadeInTime);
                }
            }
        }, isAsync);
    }

    IEnumerator AudioFinishCallback(float audioLength, string clip, AudioCallback callback) {
        // WaitForSeconds uses scaled time, so a changed time scale shifts when the callback fires
        // relative to the audio.
        yield return new WaitForSeconds(audioLength);
        callback(clip);
    }
}
