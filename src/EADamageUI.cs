/*
 * Shows one floating combat number or miss marker. Show picks the critical, hit and miss Spine
 * effects, then either runs the miss branch or fills a damage label and its tween set. It then
 * calls StartPopEffect, whose _PopEffect coroutine moves the chosen transform along a
 * jump-and-bounce path from _EaseJump, then hides the object and sets status to Cache. While
 * status is Play, further Show calls are ignored. Depth is raised by one through _setDepth and
 * restored half a second later by _setDownDepth.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;

public class EADamageUI : RHMonoBehaviour
{
    /// <summary>
    /// In this class, Play is set by Show and Cache by the end of _PopEffect; None is only the
    /// starting value.
    /// </summary>
    public enum Status
    {
        Play,
        Cache,
        None
    }

    /// <summary>
    /// Resting depth from SetDepth; Show draws at m_depth + 1 until _setDownDepth goes back to this
    /// value.
    /// </summary>
    private int m_depth;
    public TweenAlpha m_damageTweenAlpha;
    public TweenAlpha m_damageBlueTweenAlpha;
    public TweenScale m_damageTweenScale;
    public TweenScale m_damageBlueTweenScale;
    public TweenScale m_missTweenScale;
    public dhTweenPosition m_damageDhTweenPosition;
    public dhTweenPosition m_damageBlueDhTweenPosition;
    public dhTweenPosition m_missDhTweenPosition;

    public UIPanel m_panel;
    public UILabel m_label;
    public UILabel m_damageBlueLabel;
    public GameObject m_missObject;

    public SkeletonAnimation m_criticalSpine;
    public SkeletonAnimation m_hitSpine;
    public SkeletonAnimation m_missSpine;

    /// <summary>
    /// Fetched lazily from the matching Spine object by _setDepth on first use and kept afterwards.
    /// </summary>
    private MeshRenderer m_criticalMesh;
    private MeshRenderer m_hitMesh;
    private MeshRenderer m_missMesh;

    public Status status = Status.None;
    private Coroutine m_popCoroutine;

    /// <summary>
    /// Transform that _PopEffect scales and moves: on a miss, the miss position tween's transform;
    /// otherwise the normal or blue damage position tween's transform.
    /// </summary>
    private Transform m_moveTrans;

    public void SetDepth(int depth)
    {
        m_depth = depth;
        _setDepth(depth);
    }

    /// <summary>
    /// Applies one depth to the panel and to the sorting order of the three Spine mesh renderers,
    /// so the Spine effects sort together with the labels; a renderer whose Spine object is unset
    /// is skipped.
    /// </summary>
    private void _setDepth(int depth)
    {
        if (m_panel)
        {
            m_panel.depth = depth;
            m_panel.sortingOrder = depth;
        }

        if(null == m_criticalMesh && m_criticalSpine)
        {
            m_criticalMesh = m_criticalSpine.GetComponent<MeshRenderer>();
        }
        if (m_criticalMesh)
        {
            m_criticalMesh.sortingOrder = depth;
        }

        if (null == m_hitMesh && m_hitSpine)
        {
            m_hitMesh = m_hitSpine.GetComponent<MeshRenderer>();
        }
        if (m_hitMesh)
        {
            m_hitMesh.sortingOrder = depth;
        }

        if (null == m_missMesh && m_missSpine)
        {
            m_missMesh = m_missSpine.GetComponent<MeshRenderer>();
        }
        if (m_missMesh)
        {
            m_missMesh.sortingOrder = depth;
        }


    }

    public void Show(AttackData attackData, Vector3 pt)
    {
        if (Status.Play == status)
            return;

        status = Status.Play;
      
        // Drawn one step above the resting depth; the Invoke at the end of Show lowers it again
        // after 0.5 seconds.
        _setDepth(m_depth + 1);

        cacheGameObject.SetActive(true);

        // Unity's int Random.Range excludes the upper bound, so each axis shifts by -20 to 19
        // units and numbers shown at the same point do not overlap exactly.
        pt.x += Random.Range(-20, 20);
        pt.y += Random.Range(-20, 20);

        cacheTransform.localPosition = pt;

        // The critical effect and critical sound need a critical attack that did not miss; every
        // other case hides the critical effect and uses the basic hit sound.
        if(m_criticalSpine && attackData.isCritical && !attackData.Miss)
        {
            m_criticalSpine.gameObject.SetActive(true);

            m_criticalSpine.Initialize(true);
            m_criticalSpine.state.SetAnimation(0, "animation", false);

            if (attackData.isPlaySound)
                SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "hit_critical");
        }
        else
        {
            m_criticalSpine.gameObject.SetActive(false);

            if (attackData.isPlaySound)
                SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "hit_basic");
        }

        // A miss never shows the hit effect, even when isHitAnimation is set.
        bool isHitActive = attackData.isHitAnimation && !attackData.Miss;

        if(m_hitSpine)
        {
            m_hitSpine.gameObject.SetActive(isHitActive);

            if(isHitActive)
            {
                // Random.value spans 0 to 1, so the hit burst gets a random z rotation of 0 to 360
                // degrees on each Show.
                Quaternion rotation = Quaternion.Euler(0, 0, Random.value * 360);
                m_hitSpine.transform.localRotation = rotation;

                m_hitSpine.Initialize(true);
                m_hitSpine.state.SetAnimation(0, "animation", false);
            }
        }

        // Miss branch: shows the miss object and Spine, hides the normal label, pulses the miss
        // scale and pops the miss position tween's transform.
        if(attackData.Miss)
        {
            if(m_missObject)
            {
                m_missObject.SetActive(true);
            }

            if(m_missSpine)
            {
                m_missSpine.Initialize(true);
                m_missSpine.state.SetAnimation(0, "animation", false);
            }

            if(m_label)
            {
                m_label.cachedGameObject.SetActive(false);
            }

            
            if(m_missTweenScale)
            {
                m_missTweenScale.cachedTransform.localPosition = Vector3.zero;
                m_missTweenScale.duration = 0.1f;
                m_missTweenScale.from = Vector3.one;
                m_missTweenScale.to = Vector3.one * 1.3f;

                m_missTweenScale.PlayForward();

                // NGUI one-shot callback: when the 0.1 s grow from 1x to 1.3x finishes, the same
                // tween plays in reverse, so the marker pulses back to normal size.
                EventDelegate.Add(m_missTweenScale.onFinished, () =>
                {
                    m_missTweenScale.PlayReverse();

                    EventDelegate.Add(m_missTweenScale.onFinished, () =>
                    {
                    }, true);


                }, true);

               
            }

            if (m_missDhTweenPosition)
            {
                m_moveTrans = m_missDhTweenPosition.transform;
            }


            StartPopEffect(0.0f);

        }
        else
        {
            // Starts with the normal label set; a positive Damage switches every piece to the blue
            // set, while zero or negative Damage keeps the normal set.
            TweenScale tweenScale = m_damageTweenScale;
            TweenAlpha tweenAlpha = m_damageTweenAlpha;
            dhTweenPosition tweenPosition = m_damageDhTweenPosition;
            m_moveTrans = m_damageDhTweenPosition.transform;

            UILabel showLabel = m_label;

            if (0 < attackData.Damage)
            {
                tweenScale = m_damageBlueTweenScale;
                tweenAlpha = m_damageBlueTweenAlpha;
                tweenPosition = m_damageBlueDhTweenPosition;
                m_moveTrans = m_damageBlueDhTweenPosition.transform;
                showLabel = m_damageBlueLabel;
            }

            // The same sign test leaves exactly one of the two labels active, and the miss marker
            // from an earlier miss is hidden.
            if (m_label)
                m_label.cachedGameObject.SetActive(0 >= attackData.Damage);
            if (m_damageBlueLabel)
                m_damageBlueLabel.cachedGameObject.SetActive(0 < attackData.Damage);
            if (m_missObject)
                m_missObject.SetActive(false);

            if (showLabel)
            {
                showLabel.cachedGameObject.SetActive(true);
                // The int cast truncates toward zero if Damage has a fractional part.
                showLabel.text = string.Format("{0}", (int)attackData.Damage);
                // Colour and local position are reset so values left by an earlier showing do not
                // carry over.
                showLabel.color = Color.white;
                showLabel.cachedTransform.localPosition = Vector3.zero;
            }
            if(tweenScale)
            {
                tweenScale.duration = 0.1f;
                tweenScale.from = Vector3.one;
                tweenScale.to = Vector3.one * 1.3f;

                

                tweenScale.PlayForward();

                // Chained one-shot callbacks: grow to 1.3x over 0.1 s, shrink back, then fade
                // alpha from 1 to 0 over 1.2 s after a 0.3 s delay; ResetToBeginning restarts a
                // fade that already ran on this tween.
                EventDelegate.Add(tweenScale.onFinished, () =>
                {
                    tweenScale.PlayReverse();

                    EventDelegate.Add(tweenScale.onFinished, () =>
                    {
                        if (tweenAlpha)
                        {
                            tweenAlpha.ResetToBeginning();
                            tweenAlpha.from = 1.0f;
                            tweenAlpha.to = 0;
                            tweenAlpha.duration = 1.2f;
                            tweenAlpha.delay = 0.3f;
                            tweenAlpha.PlayForward();
                        }

                    }, true);

                }, true);

            }

            StartPopEffect(0.0f);
        }

        

        // Invoke finds the method by its name string, so renaming _setDownDepth would silently
        // stop the depth reset.
        Invoke("_setDownDepth", 0.5f);
    }

    void _setDownDepth()
    {
        _setDepth(m_depth);
    }

    /// <summary>
    /// Stops any running pop so only one coroutine moves the transform, then hides it by zeroing
    /// its scale; _PopEffect restores the saved scale after delayTime. m_moveTrans must already be
    /// set, which Show does before calling.
    /// </summary>
    public void StartPopEffect(float delayTime)
    {
        if (null != m_popCoroutine)
            StopCoroutine(m_popCoroutine);

        m_popCoroutine = null;

        Vector3 temp = m_moveTrans.localScale;
        m_moveTrans.localScale = Vector3.zero;

        m_popCoroutine = StartCoroutine(_PopEffect(temp,delayTime));
    }

    /// <summary>
    /// Moves m_moveTrans in world space: x drifts linearly with timer and y follows _EaseJump. For
    /// example, xForce 0.3 ends 1.5 * 0.3 = 0.45 units sideways at timer 1, and yForce 0.5 peaks
    /// 0.8 * 0.5 = 0.4 units up at timer 0.3, where _EaseJump gives 1.
    /// </summary>
    IEnumerator _PopEffect(Vector3 scale, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        m_moveTrans.localScale = scale;

        Vector3 startPosition = m_moveTrans.position;
        Vector3 currentPosition = m_moveTrans.position;

        float timer = 0;

        float time = Util.RandFloat(0.3f, 0.5f);
        float yForce = Util.RandFloat(0.3f, 0.5f);
        float xForce = Util.RandFloat(0.1f, 0.3f);
        // Flips the sideways drift when Util.Rand(0, 1) returns 1.
        if (1 == Util.Rand(0, 1))
            xForce *= -1.0f;

        // Runs at least until timer passes time (0.3 to 0.5 s), then until the curve is 0.01 or
        // below. That can happen at a bounce touchdown such as timer of about 0.55, or at the
        // latest at timer 1, where _EaseJump gives 0.
        while (timer < time || 0.01f < _EaseJump(timer))
        {
            timer += Time.deltaTime;
            // Clamped to 1 so _EaseJump stays inside its 0 to 1 input and the loop reaches a final
            // value.
            timer = timer <= 1 ? timer : 1;

            currentPosition.x = startPosition.x + timer * 1.5f * xForce;
            currentPosition.y = startPosition.y + _EaseJump(timer) * 0.8f * yForce;

            m_moveTrans.position = currentPosition;

            yield return null;
        }

        
        // Leaving Play here is what lets the next Show run.
        status = Status.Cache;
        cacheGameObject.SetActive(false);
       
    }

    /// <summary>
    /// Jump curve over 0 to 1: up to 0.3 it rises by Ease.sineOut on i scaled to 0 to 1, reaching 1
    /// at 0.3; after that, i is remapped and fed to a four-segment bounce.
    /// </summary>
    float _EaseJump(float i)
    {
        if(i <= 0.3f)
            return Ease.sineOut(i * 10.0f / 3.0f);

        // Maps 0.3..1 onto 1..0, so i = 0.3 gives 1 and i = 1 gives 0.
        i = 1.0f - (i - 0.3f) * 10.0f / 7.0f;


        float y;

        // The empty-bodied while below steps n down from 4 and stops at the first segment whose
        // start (2^n - 1)/11 is at or below i. Thresholds 7/11, 3/11, 1/11 and 0 give n = 3, 2, 1,
        // 0, and y is left as 2^n.
        float n = 4;

        while (i < ((y = Mathf.Pow(2f, --n)) - 1f) / 11f) ;

        // Each segment is a downward parabola of height 1/4^(3-n). For example, i = 1 stays in n =
        // 3 and gives 1 - 0 = 1, while i = 0 falls to n = 0, y = 1, giving 1/64 - 7.5625 *
        // (1/22)^2 = 0.
        return 1f / Mathf.Pow(4f, 3f - n) - 7.5625f * Mathf.Pow((y * 3f - 2f) / 22f - i, 2f);
    }
}
