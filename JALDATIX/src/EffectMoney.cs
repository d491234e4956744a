/*
 * Moves this object from a start point to an end point along an iTween curve, then destroys it and
 * runs CallBack. StartFly can move at once or only store the endpoints until OnAnimEnd, and
 * DelayFly waits a number of seconds before calling StartFly. StartFlyPos picks which control
 * points GetFlyPath builds.
 */
using UnityEngine;
using System.Collections;
using System;
public class EffectMoney : MonoBehaviour
{
	public Action CallBack;
	public string m_EaseType="easeOutSine";
	public float m_Duration = 1f;
	private float m_DelayDuration=0.2f;
	public int StartFlyPos=-1;
	// Use this for initialization
	void Start ()
	{
	
	}

	public  void DelayFly(Vector3 From,Vector3 End,float seconds)
	{
		StartCoroutine(_DelayFly(From,End,seconds));
	}
	IEnumerator _DelayFly(Vector3 From, Vector3 End, float seconds)
	{
		yield return new WaitForSeconds(seconds);
		StartFly(From,End);
	}
	Vector3 _from;
	Vector3 _end;
	/// <summary>
	/// With showAnim true nothing moves yet; the endpoints wait in _from and _end for OnAnimEnd.
	/// </summary>
	public void StartFly(Vector3 From,Vector3 End,bool showAnim=false)
	{
	 
		if(showAnim)
		{
			_from=From;
			_end=End;
		}
		else
			Fly(From,End);
	}
	void Fly(Vector3 From,Vector3 End)
	{
		Vector3[] path = GetFlyPath(From,End);

		// Placing the object at From first makes the curve begin there.
		gameObject.transform.position=From;
		iTween.MoveTo(gameObject, iTween.Hash("path", path, "time", m_Duration, "oncomplete", "MoveEnd", "easeType", m_EaseType));
	}
	Vector3[] GetFlyPath(Vector3 From,Vector3 End)
	{
		if(StartFlyPos==0)//竖直跳到panle上right
		{
			float h = Mathf.Abs(End.y-From.y)/2;
			Vector3 pos2 = new Vector3(End.x+30,End.y-h,End.z);
			return new Vector3[] { pos2,End};
		}
		else if(StartFlyPos==1)//竖直跳到panle上left
		{
			float h = Mathf.Abs(End.y-From.y)/2;
			Vector3 pos2 = new Vector3(End.x+50,End.y-h,End.z);
			return new Vector3[] { pos2,End};
		}
		else if (StartFlyPos==2||StartFlyPos == 3)
		{
			// For From (0,0) and End (100,200): h is 70 and HH is 120, so the path bends through
			// (-70,120).
			float h = Mathf.Abs(End.x - From.x) / 2+20;
			float HH = Mathf.Abs(End.y - From.y) / 2+20;
			Vector3 pos2 = new Vector3(From.x - h, From.y + HH, End.z);
			return new Vector3[] { pos2, End };
		}
		else
		{
			float h = Mathf.Abs(End.y - From.y) / 4;
			float hh = Mathf.Abs(End.y - From.y) / 3;
			float H = 80;
			// For From (0,0) and End (100,120): h is 30, hh is 40 and HH is 90, giving points
			// (-90,30), then (20,80), then End.
			float HH = (Mathf.Abs(End.x - From.x)+H )/ 2;
			
			Vector3 pos2 = new Vector3(From.x - HH, From.y + h, End.z);
			Vector3 pos1=new Vector3(End.x - H, End.y - hh, End.z);
			return new Vector3[] { pos2,pos1,End};
		}
	}
	public void FlyWithPosition(Vector3 From, Vector3 End)
	{
		iTween.MoveTo(gameObject, iTween.Hash("position", End, "time", m_Duration, "oncomplete", "MoveEnd", "easeType", m_EaseType));
	}
	void MoveEnd()
	{
		// Unity destroys the object only at the end of the frame, so CallBack still runs.
		Destroy(gameObject);
		if (CallBack != null)
			CallBack();
	}
	public void OnAnimEnd()
	{
		Fly(_from,_end);
	}
}
