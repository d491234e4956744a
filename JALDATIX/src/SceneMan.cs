/*
 * Drives scene changes for the game as a persistent singleton. ChangeScene only records a target,
 * and the next Update loads it synchronously. ChangeNextScene can first show a loading UI and then
 * runs the OnChangeNextScene coroutine. That coroutine loads an empty scene, saves local storage,
 * releases the player profile, stops effects and then loads the target asynchronously. The shared
 * _async field holds whichever operation is in flight. Progress callbacks are polled once per
 * frame until they reach 100, and an optional post-load phase fills the loading bar from half to
 * full.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using JALDATIX;
using JALDATIX.PlayerInfo;

/// <summary>
/// Script for the top scene node of GameScene.
/// </summary>
public class SceneMan : SingletonPersistent<SceneMan> {
	/// <summary>
	/// Scene scene ID list.
	/// </summary>
	public enum Scene {
        Invalid     = -1,
        AppLoader   = 0,
        Updating    = 1,
        Login       = 2,
        Island      = 3,
        Level       = 4,
        EmptyScene  = 5,
    }
    /// <summary>
    /// scene remembers the last scene loaded through the deferred path; nextScene is the pending
    /// request, and Invalid means there is none.
    /// </summary>
    Scene scene = Scene.Invalid;
    Scene nextScene = Scene.Invalid;
    /// <summary>
    /// Shared by every OnChangeNextScene run: it holds the scene load or asset unload in progress
    /// and is set back to null once each step completes.
    /// </summary>
    AsyncOperation _async;
    void Start() {
    }
    void Update() {
        // Requests are applied here rather than in ChangeScene, so the load happens at a frame
        // boundary; windows are cleared before loading and the world camera is reset after it.
        if (nextScene != Scene.Invalid) {
            scene = nextScene;
            nextScene = Scene.Invalid;
            Singleton<UIManager>.Instance.ClearAllWindows();
            // Loads by build index, so the enum values must match the scene order in the build
            // settings; ChangeNextSceneDirect and the coroutine load by enum name instead.
            SceneManager.LoadScene((int)scene);
            UIRoot.Instance.ResetWorldCamera();
        }
    }

    /// <summary>
    /// Change to other scene safely.
    /// </summary>
    /// <param name="next">Next scene's name.</param>
    public void ChangeScene(Scene next) {
        // Only stores the request; several calls in one frame leave just the last one, which
        // Update then applies.
        nextScene = next;
    }
    public void ChangeToLevelScene(LevelBeginParam param) {
        LevelManager.m_MapId = param.mapId;
        LevelManager.m_LevelId = param.levelId;
        // The map and level ids are stored statically on LevelManager before the transition is
        // handed to the loading scene object.
        GameLoadingScene.Create().InitForEnterLevel(param);
    }
    public void ChangeNextSceneDirect(Scene nextSceneId) {
        // Loads synchronously by enum name and skips the empty scene, save, profile release and
        // asset unload done by OnChangeNextScene.
        SceneManager.LoadScene(nextSceneId.ToString());
        UIRoot.Instance.ResetWorldCamera();
    }
    /// <summary>
    /// 切换场景，可选先显示加载界面，再按进度回调异步载入新场景。
    /// </summary>
    /// <param name="nextSceneId">要切换到的场景。</param>
    /// <param name="onProgress">载入场景时的进度回调。第一个参数为0时即为回调刚开始时。
    ///     回调返回值为进度。</param>
    /// <param name="onFinished">场景载入完成后的回调。</param>
    /// <param name="onPostProgress">场景后加载的进度回调。第一个参数为0时表示回调刚开始时。</param>
    /// <param name="onPostFinished">场景后加载的完成后的回调。</param>
    /// <param name="showLoading">是否需要等待表示场景切换过程的动效播放完成，true=需要</param>
    public void ChangeNextScene(Scene nextSceneId, Func<int, int> onProgress, Action onFinished = null, Func<int, int> onPostProgress = null, Action onPostFinished = null, bool showLoading = true) {
        // With showLoading, the coroutine starts only after the loading UI finishes its show
        // animation; without it, the coroutine starts at once with no loading controller.
        if (showLoading) {
            Singleton<UIManager>.Instance.ShowIndicator();
            Singleton<UIManager>.Instance.ShowLoadingUI((LoadingController loading) => {
                Singleton<UIManager>.Instance.HideIndicator();
                if (loading) {
                    loading.SetShowEndCallBack(()=>{
                        StartCoroutine(OnChangeNextScene(loading, nextSceneId, onProgress, onFinished, onPostProgress, onPostFinished));
                    });
                }else{
                    // If the loading UI comes back null, this falls back to the deferred
                    // synchronous change, and none of the progress or finish callbacks run in this
                    // branch.
                    ChangeScene(nextSceneId);
                }
            });

        } else {
            StartCoroutine(OnChangeNextScene(null, nextSceneId, onProgress, onFinished, onPostProgress, onPostFinished));
        }
    }
    /// <summary>
    /// 以corouting形式加载新场景
    /// </summary>
    /// <returns>The on change next scene.</returns>
    /// <param name="loadingController">Loading controller.</param>
    /// <param name="nextSceneId">Next scene identifier.</param>
    /// <param name="onProgress">On progress.</param>
    /// <param name="onFinished">On finished.</param>
    /// <param name="onPostProgress">On post progress.</param>
    /// <param name="onPostFinished">On post finished.</param>
    IEnumerator OnChangeNextScene(LoadingController loadingController, Scene nextSceneId, Func<int, int> onProgress, Action onFinished, Func<int, int> onPostProgress, Action onPostFinished) {
        // A load left held with activation off by an earlier run is activated and awaited first,
        // so this run does not start a second load alongside it.
        if (_async != null) {
            _async.allowSceneActivation = true;
            yield return _async;
            _async = null;
        }

        //方便调试用，场景id=Invalid时不用切换
        if (nextSceneId != Scene.Invalid) {
            // 注意: 切场景之前要清除Notice
            Singleton<UIManager>.Instance.ClearAllWindows();
            // 增加空场景, 用于消除之前场景对资源的引用
            _async = SceneManager.LoadSceneAsync(Scene.EmptyScene.ToString());
            // Waiting for the empty scene to activate lets the old scene unload before the save,
            // profile release and sound stop below.
            _async.allowSceneActivation = true;
            yield return _async;
            _async = null;
            UIRoot.Instance.ResetWorldCamera();
            // 切换场景之前保存数据
            LocalStorage.Save();
            // 切换场景，释放玩家
            Singleton<PlayerProfileManager>.Release();
            SingletonPersistent<SoundManager>.Instance.StopAllEffects();
            // Loads by enum name, so each Scene value needs a scene with the same name.
            _async = SceneManager.LoadSceneAsync(nextSceneId.ToString());
            _async.allowSceneActivation = onProgress == null; // 如果进度为null则使用当前方式进入场景
        }

        if (loadingController)
            loadingController.SetProgressDescText(Localization.L(EnumTextKey.key_loading_font));

        var progress = 0;
        var progressValue = 0f;
        if (onProgress != null) {
            // Calls onProgress once per frame with its last return value (0 on the first call)
            // until it returns 100 or more. With a post phase the bar gets only half: a return of
            // 60 shows 0.3, otherwise 0.6. The target scene stays unactivated until this loop
            // ends.
            while (progress < 100) {
                progress = onProgress(progress);
                if (loadingController != null) {
                    progressValue = progress / 100f;
                    if (onPostProgress != null)
                        progressValue *= 0.5f;
                    loadingController.SetProgress(progressValue);
                }
                yield return null;
            }
            // 如果动态加载场景的进度回调有处理,则允许动态加载的场景直接进入到加载完成的场景
            if (_async != null) {
                _async.allowSceneActivation = true;
                yield return _async;
            }
        } else {
            // 如果动态加载场景没有进度回调,则在场景加载完成时处理进度回调
            if (_async != null) {
                // Without a progress callback, the bar advances 10 per frame while the load runs
                // and is capped at 100. After three frames it shows 0.3, or 0.15 with a post
                // phase. On completion it jumps to 0.5 or 1.
                while (_async != null && !_async.isDone) {
                    if (progress < 100) {
                        progress += 10;
                    }
                    if (loadingController != null) {
                        progressValue = progress / 100f;
                        if (onPostProgress != null)
                            progressValue *= 0.5f;
                        loadingController.SetProgress(progressValue);
                    }
                    yield return null;
                }
                if (loadingController != null) {
                    progressValue = onPostProgress != null ? 0.5f : 1f;
                    loadingController.SetProgress(progressValue);
                }
            }
        }
        _async = null;
        UIRoot.Instance.ResetWorldCamera();

        // 清除不用的资源对象
        var dt = Time.realtimeSinceStartup;
        // Waits at most 5 seconds of real time for unused assets to unload; on timeout it logs an
        // error and carries on.
        _async = Resources.UnloadUnusedAssets();
        while (!_async.isDone && Time.realtimeSinceStartup - dt < 5f)
            yield return null;
        if (!_async.isDone) {
            Debug.LogErrorFormat("Error: Resources.UnloadUnusedAssets timeout. next scene = {0}", nextSceneId.ToString());
        }
        _async = null;

        // onFinished runs after the new scene is active and assets are unloaded, but before the
        // post phase.
        if (onFinished != null) {
            onFinished();
        }

        if (Config.IsDebug && Camera.main) {
            GameObject_MonoBehaviour.GetOrCreateComponent<CapSavePng>(Camera.main.gameObject);
        }

        progress = 0;
        if (onPostProgress != null) {
                        
            // The post phase maps 0 to 100 onto the second half of the bar: a return of 40 shows
            // 0.5 + 40/200 = 0.7. The bar is set to 1 when the loop ends.
            while (progress < 100) {
                                            
                progress = onPostProgress(progress);
                if (loadingController != null) {
                    loadingController.SetProgress(0.5f + progress / 200f);
                }
                yield return null;
            }
            if (loadingController != null) {
                loadingController.SetProgress(1f);
            }
        }
        if (loadingController != null) {
            // With a loading UI, onPostFinished is handed to its hide animation; without one, it
            // runs one frame later.
            loadingController.PlayHide(onPostFinished);
        } else {
            yield return null;
            if (onPostFinished != null) {
                onPostFinished();
            }
        }
        if(EventSystem.current){
            var minDragInInch = 2.54f;
            var dragMm = 0.5f;
            // Converts the drag threshold to pixels using the screen DPI: at 320 dpi, 0.5 x 320 /
            // 2.54 is about 62.99, which truncates to 62 pixels.
            EventSystem.current.pixelDragThreshold = (int)(dragMm * Screen.dpi / minDragInInch);
        }
    }
}
