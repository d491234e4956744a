/*
 * Shows the splash screen and hands off to the AppLoader scene. Start locks the screen to
 * landscape and keeps rootObj alive across the scene change. The coroutine then fades in, loads
 * the scene, fades the logo out and destroys rootObj.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Games.Scripts.Splash {
    public class SplashController : MonoBehaviour
    {
        public Image logo;
        public Image bg;
        
        public GameObject rootObj;
        public Image black;

        private void Start() {

            // Both landscape sides stay allowed, so the device can flip between them, but portrait
            // is blocked.
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = false; 
            Screen.autorotateToPortraitUpsideDown = false;
            DontDestroyOnLoad(rootObj);
            StartCoroutine(LoadAsyncScene());
        }

        IEnumerator LoadAsyncScene() {
            
            black.DOFade(0, 0.5f).SetDelay(.2f).SetEase(Ease.OutSine);
            // 0.2 s delay plus a 0.5 s fade is 0.7 s, so the black cover has fully cleared before
            // loading starts at 0.8 s.
            yield return new WaitForSeconds(.8f);
            // The wait loop then polls once per frame until the load reports done.
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("AppLoader");
            
            // 等待操作完成
            while (!asyncLoad.isDone)
            {
                yield return null;
            }

            // The logo and background fade for 0.5 s, and the matching wait lets the fade finish
            // before rootObj is destroyed.
            yield return new WaitForSeconds(.3f);
            logo.DOFade(0, 0.5f).SetEase(Ease.OutSine);
            bg.DOFade(0, 0.5f).SetEase(Ease.OutSine);
             yield return new WaitForSeconds(.5f);
             Destroy(rootObj);

        }
    
    }
}
