/*
 * Drives one story character's Spine skeleton. Play loops the pose on the body track and the
 * expression on the face track, each only when given. It mirrors the character for left-side
 * entries and applies the change at once with a zero-time update. FlipX reads and writes the same
 * mirroring.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class StoryGraphic : MonoBehaviour
{
    public SkeletonGraphic m_Skeleton;

    public int m_BodyTrackIndex;

    public int m_FaceTrackIndex = 1;

    [Header("Default Animation")]
    [SpineAnimation]
    public string m_BehindAnimation;

    public void Play(TableStory table)
    {
        if (table != null)
        {
            if (!string.IsNullOrEmpty(table.pose))
                m_Skeleton.AnimationState.SetAnimation(m_BodyTrackIndex, table.pose, true);

            if (!string.IsNullOrEmpty(table.animation))
                m_Skeleton.AnimationState.SetAnimation(m_FaceTrackIndex, table.animation, true); ;

            bool flipX = table.position == 0 ? true : false;
            m_Skeleton.Skeleton.ScaleX = flipX ? -1 : 1;

            m_Skeleton.Update(0);
        }
    }

    public bool FlipX
    {
        get
        {
            return m_Skeleton.Skeleton.ScaleX < 0;
        }

        set
        {
            m_Skeleton.Skeleton.ScaleX = value ? -1 : 1;
        }
    }
}
