/*
 * Base for a panel shown inside the activity window. A tab assigns MainController after loading
 * the panel and calls OnShow and OnHide as the tab is selected or left.
 */
using UnityEngine;

public class ActivityMainSubController : MonoBehaviour
{
	/// <summary>
	/// Set in code by the tab after loading, not in the inspector.
	/// </summary>
	[HideInInspector]
	public ActivityMainController MainController;

	public virtual void OnShow()
	{
		if (gameObject != null)
		{
			gameObject.SetActive(true);
		}
	}

	public virtual void OnHide()
	{
		if (gameObject != null)
		{
			gameObject.SetActive(false);
		}
	}
}
