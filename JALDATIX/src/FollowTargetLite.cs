/*
 * Keeps this object at a target's position plus an offset. Follow sets the target, snaps once,
 * then replaces any earlier coroutine with one that re-syncs every period seconds, or every frame
 * when period is zero or less.
 */
using System.Collections;
using UnityEngine;

public class FollowTargetLite : MonoBehaviour {
	public Transform m_Target;

    public Vector3 m_Position = Vector3.zero;
	public Vector3 m_Offset = Vector3.zero;

	private Transform trans;

	public float period = 1f;

	private bool running;
	private Coroutine routine;

	public void Follow(Transform target, Vector3 offset) {
		this.m_Target = target;
		this.m_Offset = offset;
		this.trans = this.transform;

		Sync();

		if(this.routine != null) {
			this.StopCoroutine(this.routine);
		}
		this.routine = this.StartCoroutine(this.TickSync());
	}

	private IEnumerator TickSync() {
        running = true;
        while(running)
        {
            Sync();

            if(this.period > 0)
                yield return new WaitForSeconds(this.period);
            else
                yield return null;
        }
	}

    void Sync() {
		// m_Position caches the last target position applied, so a target that has not moved
		// causes no transform write.
		if(this.m_Target == null || this.m_Position == this.m_Target.position) {
			return ;
		}
        m_Position = m_Target.position;
        this.trans.position = this.m_Position + this.m_Offset;
    }
}
