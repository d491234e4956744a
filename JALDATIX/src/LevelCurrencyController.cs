/*
 * A currency bar with coins and diamonds toggled separately, animated by "show" and "hide"
 * triggers. Hide only fires the trigger, and DestroySelf removes the object.
 */
using UnityEngine;

public class LevelCurrencyController : MonoBehaviour 
{
  public GameObject coinsNode;
  public GameObject diamondNode;

  public Animator animator;

  // 展示货币
  public void Show(bool showCoin = true, bool showDiamond = true) 
  {
    coinsNode.SetActive(showCoin);
    diamondNode.SetActive(showDiamond);

    if (gameObject != null) {
      gameObject.SetActive(true);
      animator.SetTrigger("show");
    }
  }

  // 收起展示的数据
  public void Hide() {
    if (gameObject != null) {
      animator.SetTrigger("hide");
    }
  }

  // 删除自身
  public void DestroySelf() {
    if (gameObject != null) {
      Destroy(gameObject);
    }
  }
}
