/*
 * Plays the start or end story of a level, then moves on: START goes to LevelInitState and END
 * goes to LevelSettlementState. OnEnter takes the story id from the level table, gathers its
 * entries and opens the story window through a callback. A missing level row, negative id, missing
 * entries, missing window or missing controller each go straight to OnFin. A START story also
 * starts background music at once, alongside the story.
 */
using UnityEngine.Events;
using UnityEngine;

public class LevelStoryState : LevelState
{
    public enum StoryType
    {
        START,
        END
    }

    protected StoryType m_StoryType;
    protected StoryController m_StoryFrame;

    public LevelStoryState(LevelManager levelMan, StoryType st) : base(levelMan)
    {
        m_StoryType = st;
    }

    public override void OnEnter()
    {
        // -1 means no story, and it also stays -1 when the level row is missing.
        int storyId = -1;
        TableLevel currentLevel = levelMan.CurrentWorlMap.GetTableLevelByStageId(LevelManager.m_LevelId);
        if (currentLevel != null)
        {
            storyId = m_StoryType == StoryType.START ? currentLevel.startStory : currentLevel.endStory;
        }

        if (storyId >= 0)
        {
            var list = TableManager.GetStoryList();
            var currentStories = list.FindAll(instance => instance.storyId == storyId);
            if (currentStories == null || currentStories.Count == 0)
            {
                OnFin();
            }
            else
            {
                Singleton<UIManager>.Instance.OpenLevelWindow("Story/Prefabs/StoryFrame", window =>
                {
                    if (window == null)
                    {
                        OnFin();
                        return;
                    }

                    m_StoryFrame = window.GetComponent<StoryController>();
                    if (m_StoryFrame == null)
                    {
                        OnFin();
                        return;
                    }

                    // The end of playback calls OnFin, which releases the frame before the state
                    // changes.
                    m_StoryFrame.onPlayEnded = OnFin;
                    m_StoryFrame.Play(currentStories);
                });
            }
        }
        else
        {
            OnFin();
        }

        // 关别开始时背景音乐
        if (m_StoryType == StoryType.START && levelMan != null)
        {
            levelMan.PlayBackgroundMusic();
        }
    }

    void OnFin()
    {
        // Release and clear the frame first so it is not reused; Unity's bool test also treats a
        // destroyed controller as absent.
        if (m_StoryFrame)
        {
            m_StoryFrame.Release();
            m_StoryFrame = null;
        }

        if (m_StoryType == StoryType.START)
        {
            levelMan.ChangeState(new LevelInitState(levelMan));
        }
        else
        {
            levelMan.ChangeState(new LevelSettlementState(levelMan));
        }
    }
}
