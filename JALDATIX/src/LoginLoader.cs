/*
 * Advances a staged preload one step per call and returns the next step. Step 3 starts an
 * asynchronous load of the login prefab under the loader's canvas.
 */
using UnityEngine;    
                              
public class LoginLoader : SingletonOnce<LoginLoader>
{
    private static int _progress = 0;
    /// <summary>
    /// Example steps: 1 stays 1 if no loader instance exists, otherwise it becomes 2. Both 0 and 2
    /// become progress+1. Step 3 becomes 4. Step 4 returns the stored value unchanged until the
    /// load callback raises it. 5 becomes 15.
    /// </summary>
    public static int PreLoad(int progress)
    {
        if (progress == 1)
        {
            if (SingletonOnce<LoginLoader>.Instance == null)
            {
                _progress = progress;
            }
            else
            {
                _progress = 2;
            }
        }
        else if (progress == 3)
        {
            _progress = 4;

            string loginPrefab = "login/Prefabs/login";
            // This assignment replaces the first path, so only the copy prefab is loaded.
            loginPrefab = "login/Prefabs/login_copy";
            ResourceManager.LoadUI(loginPrefab, obj =>
            {
                // Runs even when the load fails, so a caller polling with 4 still moves on to 5.
                _progress++;
                if (obj)
                {
                    // Points the canvas at the main camera before the loaded UI is parented to it.
                    SingletonOnce<LoginLoader>.Instance.GetComponent<Canvas>().worldCamera = Camera.main;
                    obj.transform.SetParent(SingletonOnce<LoginLoader>.Instance.transform, false);
                }
            });
        }
        else if (progress == 4)
        {
        }
        else if (progress < 5)
        {
            _progress = progress + 1;
        }
        else
        {
            _progress = progress + 10;
        }

        return _progress;
    }

    public static void OnPreLoadFinished()
    {
        Debug.Log("Login: LoginLoader.OnPreLoadFinished...");

        // Destroys the updating scene object only if both the instance and its GameObject still
        // exist.
        if (UpdatingScene.instance != null && UpdatingScene.instance.gameObject != null)
        {
            Object.Destroy(UpdatingScene.instance.gameObject);
        }
    }
}
