/*
 * Drives one group background Animator through idle, working and done by writing the ContentLevel
 * state value to its "state" integer; StartWork skips the write while already working.
 */
using UnityEngine;

public class ContentGroupBackgrounds : MonoBehaviour
{
    public Animator animator;

    private int state;

    void ChangeState(int newState)
    {
        state = newState;
        // The state is stored even without an animator, so IsWorking still answers.
        if(animator != null) animator.SetInteger("state", newState);
    }

    public void StartWork()
    {
        if (!IsWorking())
        {
            ChangeState((int)ContentLevel.LevelStates.WORKING);
        }
    }

    public bool IsWorking()
    {
        return state == (int)ContentLevel.LevelStates.WORKING;
    }

    public void StartCookDone()
    {
        ChangeState((int)ContentLevel.LevelStates.DONE);
    }

    public void Reset()
    {
        ChangeState((int)ContentLevel.LevelStates.IDLE);
    }

    public void Done()
    {
        StartCookDone();
    }

}
