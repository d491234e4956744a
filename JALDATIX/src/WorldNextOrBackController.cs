/*
 * Arrow icon on the world map. Init sets whether it points forward or backward by mirroring the
 * arrow image for the backward case, and clears the animator's "show" trigger. OnClicked later
 * branches on that stored direction.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldNextOrBackController : WorldIcon {
    public Image arrowImage;

    private Animator _animator;
    private bool _isNext;

    public void Init (bool isNext)
    {
        _isNext = isNext;
        
        // An x scale of -1 flips the arrow horizontally, and y and z stay 1.
        arrowImage.transform.localScale = new Vector3((isNext ? 1 : -1), 1, 1);

        _animator = GetComponent<Animator> ();
        if (_animator) {
            _animator.ResetTrigger ("show");
        }
    }

    public void OnClicked ()
    {
        if (_isNext) {
            GoNext ();
        } else {
            GoBack ();
        }
    }

    private void GoNext ()
    {
    }

    private void GoBack ()
    {
        if (SingletonOnce<WorldController>.Instance != null) {
        }
    }

    public void AnimShow ()
    {
        if (_animator) {
            _animator.ResetTrigger ("show");
        }
    }
}
