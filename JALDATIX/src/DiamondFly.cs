/*
 * Moves the object from one point to another with iTween, then runs CallBack and destroys the
 * object after a short delay.
 */
using System.Collections;
using UnityEngine;

public class DiamondFly : MonoBehaviour 
{
  public string m_EaseType = "linear";
  public float m_Duration = 0.4f;
  private float m_DelayDuration = 0.1f;

  public System.Action CallBack;
  void Start()
  {
    
  }

  public void StartFly(Vector3 From, Vector3 End)
  {
    gameObject.transform.position = From;
    // iTween calls MoveEnd by name through "oncomplete", so renaming that method breaks the finish
    // step.
    iTween.MoveTo(gameObject, iTween.Hash(
      "position", End, 
      "time", m_Duration, 
      "oncomplete", "MoveEnd",
      "easeType", m_EaseType
      ));
  }

  private void MoveEnd()
  {
    StartCoroutine(DelayDestroy());
    if (CallBack != null) {
      CallBack();
    }
  }

  private IEnumerator DelayDestroy()
  {
    yield return new WaitForSeconds(m_DelayDuration);
    if (this != null && gameObject != null) {
      Destroy(gameObject);
    }
  }
}
