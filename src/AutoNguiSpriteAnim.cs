/*
 * Cycles a UISprite on the same object through sprite names, each built as prefix plus list entry,
 * advancing once every speed milliseconds. Auto mode starts in Start and keeps looping. Once stops
 * after one pass and Loop after a counted number of passes. Stop restores the default sprite and
 * can hide the object.
 */
using UnityEngine;

public class AutoNguiSpriteAnim : MonoBehaviour
{
    public enum PlayMode
    {
        Once,
        Auto,
        Loop,
    }

    public bool isHide;
    public string prefix;
    public string[] spriteList;
    public float speed;
    public int currentIndex;


    public string defaultSpriteName = string.Empty;


    public PlayMode m_playMode = PlayMode.Auto;

    public int LoopCount = -1;

    private UISprite targetSprite;

    private int m_loopCount;

    private bool m_isPlaying;

    private float m_currentTime;


    public bool IsPlaying
    {
        get { return m_isPlaying; }
    }

    public void Start()
    {
        if (m_playMode == PlayMode.Auto)
            m_isPlaying = true;

        targetSprite = GetComponent<UISprite>();

        currentIndex = 0;


        // An empty default name makes Start show the first list entry; otherwise the default shows
        // until the first advance.
        if (defaultSpriteName == string.Empty)
        {
            targetSprite.spriteName = prefix + spriteList[currentIndex];
        }
        else
        {
            targetSprite.spriteName = defaultSpriteName;
        }


        targetSprite.MakePixelPerfect();
    }

    public void Update()
    {
        if (m_isPlaying)
        {
            // m_currentTime counts down; once it goes negative the frame advances and the timer
            // resets to speed / 1000 seconds, so speed 100 means a new sprite every 0.1 s.
            m_currentTime -= Time.deltaTime;


            if (m_currentTime < 0)
            {
                if (0 < spriteList.Length)
                {
                    currentIndex++;

                    if (spriteList.Length <= currentIndex)
                    {
                        currentIndex = 0;
                        m_loopCount += 1;

                        // With LoopCount 2, wraps raise m_loopCount to 1, then 2, then 3 > 2
                        // stops, so three full passes play. A LoopCount of 0 or below never stops
                        // a Loop.
                        if (m_playMode == PlayMode.Once || (m_playMode == PlayMode.Loop && LoopCount > 0 && m_loopCount > LoopCount))
                        {
                            Stop();
                            return;
                        }
                    }

                    targetSprite.spriteName = prefix + spriteList[currentIndex];
                    targetSprite.MakePixelPerfect();
                }

                m_currentTime = speed / 1000;
            }
        }
    }

    public void Play()
    {
        // Set to -1 so the next Update, whose timer has already run out, shows entry 0 first.
        currentIndex = -1;
        m_loopCount = 0;
        m_isPlaying = true;

        if (isHide)
            gameObject.SetActive(true);
    }

    public void Stop()
    {
        currentIndex = 0;
        m_loopCount = 0;
        m_isPlaying = false;

        if (defaultSpriteName != string.Empty)
        {
            targetSprite.spriteName = defaultSpriteName;
            targetSprite.MakePixelPerfect();
        }

        if (isHide)
            gameObject.SetActive(false);

    }


}
