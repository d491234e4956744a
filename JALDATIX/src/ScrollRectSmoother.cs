/*
 * Moves this RectTransform's anchored position toward a target at constant speed over duration
 * seconds on the chosen axes, then snaps exactly onto the target.
 */
using UnityEngine;
using System.Collections;

public class ScrollRectSmoother : MonoBehaviour
{
    public float duration = 0.8f;

    public bool horizontal;
    public bool vertical;

    bool isRunning;
    RectTransform rectTrans;
    Vector2 target = Vector2.zero;

    public void Scroll(Vector2 target, bool horizontal, bool vertical)
    {
        rectTrans = GetComponent<RectTransform>();
        if (rectTrans == null)
        {
            return;
        }

        this.target = target;
        this.horizontal = horizontal;
        this.vertical = vertical;
        // A call during a running scroll only replaces the target and axes; the coroutine keeps
        // the speed it computed at the start and ends by snapping onto the new target.
        if (!isRunning)
        {
            isRunning = true;
            StartCoroutine(SmoothScroll());
        }
    }

    void OnDisable()
    {
        // Clearing the flag ends the loop and lets the next Scroll start a fresh coroutine.
        isRunning = false;
    }

    IEnumerator SmoothScroll()
    {
        Vector2 ap = rectTrans.anchoredPosition;
        // Speed is in units per second: moving from 0 to 400 over 0.8 seconds gives 500.
        Vector2 speed = (target - ap) / duration;
        float time = 0;
        while (isRunning && time < duration)
        {
            yield return null;
            time += Time.deltaTime;
            if (horizontal)
            {
                ap.x += speed.x * Time.deltaTime;
            }
            if (vertical)
            {
                ap.y += speed.y * Time.deltaTime;
            }
            rectTrans.anchoredPosition = ap;
        }
        rectTrans.anchoredPosition = target;
        isRunning = false;
    }
}
