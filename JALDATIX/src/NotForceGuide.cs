/*
 * Shows a hint hand after the player has been idle. Update treats any key or mouse button as
 * activity: it records the time and hides the hint. After 5 idle seconds, the hand shows if only
 * the top UI is open, no hint is showing and no subclass guide is running. A repeating one-second
 * timer refreshes the top-UI check. The hand prefab loads once and is reused, and subclasses
 * override the Is* checks and ShowHand.
 */
using UnityEngine;
using System;
using JALDATIX.Framework.TimerUtil;

public class NotForceGuide : MonoBehaviour
{
    /// <summary>
    /// Uses Time.time seconds; _delayTime is the idle span that must pass before the hint shows.
    /// </summary>
    protected float _lastOperationTime;
    protected float _delayTime;

    /// <summary>
    /// Nullable so that OnDestroy can stop the repeating timer only if it was started.
    /// </summary>
    protected Timer? _oneSecondTimer;

    protected bool _isGuiding;
    protected bool _isTopUI;
    protected bool _start;
    protected bool _haveOperation;

    protected GameObject _hand;

    protected virtual void Start()
    {
        this._delayTime = 5;
        this._lastOperationTime = Time.time;
        _isGuiding = false;
        _start = true;
        _isTopUI = UIManager.Instance.IsOnlyTopUI();
        _haveOperation = false;

        _oneSecondTimer = Timer.Start(1, () =>
        {
            _isTopUI = UIManager.Instance.IsOnlyTopUI();
        }, true);
    }

    protected virtual bool IsStart()
    {
        return _start;
    }

    void OnDestroy()
    {
        if (_oneSecondTimer.HasValue)
        {
            _oneSecondTimer.Value.Stop();
        }
    }

    protected virtual bool IsNeedShowHand()
    {
        return true;
    }

    void Update()
    {
        if (Input.anyKey)
        {
            _haveOperation = true;
            _lastOperationTime = Time.time;
            OnHideGuide();
        }

        if (!IsStart())
        {
            return;
        }

        // Last input at t=10 with delay 5 triggers on the first frame after t=15.
        if (!IsRunningGuide() && _isTopUI && !_isGuiding && ((Time.time - _lastOperationTime) > _delayTime))
        {
            if (IsNeedShowHand())
            {
                OnTriggerGuide();
            }
            else
            {
                // Moves the idle start to one second ago, so the check repeats after about 4 more
                // seconds: at t=15.1 it becomes 14.1, and the next check passes after t=19.1.
                _lastOperationTime = Time.time - 1;
            }
            
        }
    }

    protected virtual bool IsRunningGuide()
    {
        return false;
    }

    void OnTriggerGuide()//触发一个指引
    {
        if (_isGuiding)
        {
            return;
        }

        // Set before the asynchronous load, so later frames don't start a second load.
        _isGuiding = true;
        
        GetHand((hand) =>
        {

            _hand = hand;
            _hand.gameObject.SetActive(true);
            Transform handPoint = hand.transform;
            ShowHand(handPoint);
        });
    }

    protected void OnHideGuide()
    {
        _isGuiding = false;

        if (_hand)
        {
            _hand.SetActive(false);
        }
    }

    protected virtual void ShowHand(Transform hand)
    {
        hand.gameObject.SetActive(true);
    }

    /// <summary>
    /// Reuses the cached hand, or instantiates a new copy of the arrow prefab. A failed load logs
    /// an error and never calls back, so _isGuiding stays true until the next input.
    /// </summary>
    protected void GetHand(Action<GameObject> callback)
    {
        if (_hand)
        {
            if (callback != null) callback(_hand);
        }
        else
        {
            ResourceManager.LoadAsyncWithAssetPath<GameObject>(
                string.Format("{0}{1}{2}", "Assets/Games/Res/UI/", "Story/Prefabs/arrow", ".prefab"),
                (go) =>
                    {
                        if (go)
                        {
                            GameObject ins = UnityEngine.Object.Instantiate<GameObject>(go);
                            if (callback != null) callback(ins);
                        }
                        else
                        {
                            Debug.LogError("Load Failed");
                        }
                    });
        }
    }
}
