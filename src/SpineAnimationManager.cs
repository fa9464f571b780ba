/*
 * Wraps a SkeletonAnimation on the same object, tracking the last TrackEntry it started and a
 * stopped or paused state, and forwarding Spine events and animation ends to optional callbacks.
 * Start takes the animation state, stops everything and subscribes the listeners; OnEnable and
 * OnDisable toggle that subscription. Play, CrossFade and PlayQueued check the name exists, resume
 * the component if stopped or paused, then start a track entry scaled by the requested speed.
 */
using Spine.Unity;
using UnityEngine;

[System.Serializable]
public class SpineAnimationManager : baseObject
{
    public delegate void AnimationEventListener(string eventName, int param);

    public delegate void AnimationEndListener();

    private Spine.TrackEntry m_currentTrack;
    private int m_currentTrackIndex;

    private Spine.AnimationState m_animationState;

    private SkeletonAnimation m_skeletonAnimation;

    /// <summary>
    /// Tracks whether the listeners are attached so SetCatchEvent never adds or removes them twice.
    /// </summary>
    private bool m_catchEvent;

    private AnimationEventListener m_eventTrigger;
    private AnimationEndListener m_endEventTrigger;

    /// <summary>
    /// Starts true so the first Play re-enables the SkeletonAnimation, which Start disables through
    /// Stop.
    /// </summary>
    private bool m_isStop = true;

    public Spine.TrackEntry currentTrack
    {
        get { return m_currentTrack; }
    }

    public SkeletonAnimation skeletonAnimation
    {
        get { return m_skeletonAnimation; }
    }

    public Spine.AnimationState spineAnimationState
    {
        get { return m_animationState; }
    }

    public AnimationEventListener EventTrigger { set { m_eventTrigger = value; } }
    public AnimationEndListener EndEventTrigger { set { m_endEventTrigger = value; } }

    void Awake()
    {
        m_skeletonAnimation = GetComponent<SkeletonAnimation>();
    }

    void Start()
    {
        if (m_skeletonAnimation != null)
        {
            if (m_animationState == null)
            {
                m_animationState = m_skeletonAnimation.state;

                Stop();
            }

            SetCatchEvent(true);
        }
    }

    /// <summary>
    /// On the first enable the state is still null, so subscribing is left to Start.
    /// </summary>
    void OnEnable()
    {
        if (m_animationState != null)
        {
            SetCatchEvent(true);
        }
    }

    void OnDisable()
    {
        if (m_animationState != null)
        {
            SetCatchEvent(false);
        }
    }

    public void SetCatchEvent(bool isCatch)
    {
        if (m_catchEvent != isCatch)
        {
            if (isCatch)
            {
                m_animationState.Event += SpineAnimationEventListener;
                m_animationState.End += SpineAnimationEndListener;
            }
            else
            {
                m_animationState.Event -= SpineAnimationEventListener;
                m_animationState.End -= SpineAnimationEndListener;
            }

            m_catchEvent = isCatch;
        }
    }

    bool AvailableAnimation()
    {
        return m_animationState != null;
    }

    public bool AvailableAnimation(string animationName)
    {
        // Resolves the name through GetAnimation, which can initialize the skeleton as a side
        // effect.
        if (m_skeletonAnimation != null && GetAnimation(animationName) != null)
            return true;

        return false;
    }

    /// <summary>
    /// Goes through Play only while no entry has been started; after that it sets the animation
    /// directly on the given track.
    /// </summary>
    public bool CrossFadeAuto(string animationName, bool loop = false, float speed = 1f, int track = 0)
    {
        if (m_currentTrack == null)
            return Play(animationName, loop, speed, track);

        if (!AvailableAnimation(animationName))
            return false;

        if (m_isStop || m_isPause)
            Play();

        m_currentTrack = m_animationState.SetAnimation(track, animationName, loop);
        m_skeletonAnimation.timeScale = speed * currentTimeScale;

        return true;
    }

    public bool CrossFade(string animationName, float alpha, bool loop = false, float speed = 1f, int track = 0)
    {
        if (m_currentTrack == null)
            return Play(animationName, loop, speed, track);

        if (!AvailableAnimation(animationName))
            return false;

        if (m_isStop || m_isPause)
            Play();

        m_currentTrack = m_animationState.SetAnimation(track, animationName, loop);
        // Overrides the new entry's mix value with alpha.
        m_currentTrack.mix = alpha;
        m_skeletonAnimation.timeScale = speed * currentTimeScale;

        return true;
    }

    /// <summary>
    /// Resumes without touching the track: re-enables the component only if stopped, clears both
    /// flags and reapplies speed times currentTimeScale. Returns false when nothing has been
    /// started yet.
    /// </summary>
    public bool Play(float speed = 1f)
    {
        if (m_isStop)
            m_skeletonAnimation.enabled = true;

        m_isPause = false;
        m_isStop = false;
        m_skeletonAnimation.timeScale = speed * currentTimeScale;

        if (m_currentTrack == null)
            return false;

        return true;
    }

    public bool Play(string animationName, bool loop = false, float speed = 1f, int track = 0)
    {
        if (!AvailableAnimation(animationName))
            return false;

        if (m_isStop || m_isPause)
            Play(speed);

        m_currentTrack = m_animationState.SetAnimation(track, animationName, loop);
        m_skeletonAnimation.timeScale = speed * currentTimeScale;
        return true;
    }

    public bool PlayQueued(string animationName, bool loop = false, float speed = 1f, int track = 0, float delay = 0)
    {
        if (!AvailableAnimation(animationName))
            return false;

        if (m_isStop || m_isPause)
            Play();

        // Queues after the current entry: the delay passed is the current entry's endTime plus
        // delay, or just delay when there is none. Speed goes on the entry's own timeScale, not on
        // the skeleton.
        m_currentTrack = m_animationState.AddAnimation(track, animationName, loop, (m_currentTrack != null ? m_currentTrack.endTime : 0) + delay);
        m_currentTrack.timeScale = speed;
        return true;
    }

    public bool IsPlaying()
    {
        if (m_currentTrack == null)
            return false;

        if (m_currentTrack.loop)
            return true;

        // A non-looping entry counts as playing until its time reaches endTime.
        return m_currentTrack.time < m_currentTrack.endTime;
    }

    public bool IsPlaying(string animationName)
    {
        if (m_currentTrack == null)
            return false;

        if (m_currentTrack.animation.name != animationName)
            return false;

        if (m_currentTrack.loop)
            return true;

        return m_currentTrack.time < m_currentTrack.endTime;
    }

    public void Pause()
    {
        if (m_animationState != null)
        {
            // Pausing means time scale 0; SetTimeScale leaves it at 0 while paused, and Play
            // restores it.
            m_skeletonAnimation.timeScale = 0;
            m_isPause = true;
        }
    }

    public override void SetTimeScale(float timeScale)
    {
        base.SetTimeScale(timeScale);

        if (m_animationState != null && !m_isPause)
            m_skeletonAnimation.timeScale = timeScale;
    }

    /// <summary>
    /// Sets the skeleton time scale directly, without multiplying by currentTimeScale.
    /// </summary>
    public void SetSpeed(float speed)
    {
        if (m_animationState != null)
            m_skeletonAnimation.timeScale = speed;
    }

    /// <summary>
    /// Full stop: clears every track, forgets the current entry and disables the component. SetStop
    /// does the same without clearing tracks and returns early if already stopped.
    /// </summary>
    public void Stop()
    {
        if (m_animationState != null)
            m_animationState.ClearTracks();

        m_currentTrack = null;
        m_isStop = true;
        m_skeletonAnimation.enabled = false;
    }

    public void SetStop()
    {
        if (m_isStop)
            return;

        m_currentTrack = null;
        m_isStop = true;
        m_skeletonAnimation.enabled = false;
    }

    public Spine.Animation GetAnimation(string animationName)
    {
        if (m_animationState == null)
        {
            // Initializes the skeleton on demand when Start hasn't yet captured the state, so name
            // checks work before Start runs.
            m_skeletonAnimation.Initialize(true);
            m_animationState = m_skeletonAnimation.state;
        }

        if (m_animationState == null)
            return null;

        return m_animationState.Data.skeletonData.FindAnimation(animationName);
    }

    public void SpineAnimationEventListener(Spine.AnimationState state, int trackIndex, Spine.Event e)
    {
        if (m_eventTrigger != null)
            m_eventTrigger(e.Data.Name, e.Int);
    }

    public void SpineAnimationEndListener(Spine.AnimationState state, int trackIndex)
    {
        // Reports the end only when the ending track's current animation has the same name as the
        // entry this manager last started; after Stop, m_currentTrack is null and ends are
        // ignored.
        if (m_currentTrack == null || state.GetCurrent(trackIndex).animation.name != m_currentTrack.animation.name)
            return;

        if (m_endEventTrigger != null)
            m_endEventTrigger();
    }
}
