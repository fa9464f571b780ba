/*
 * Runs the splash sequence: fits the UI camera to the design aspect ratio with letter- or
 * pillar-boxing, fades a logo in and out, fades a background out, then loads the title scene.
 * Steps follow the animationStep order, each with its own duration, and LateUpdate moves to the
 * next step when the current timer runs out.
 */
using UnityEngine;

using Toast;

public class SplashUI : MonoBehaviour
{
    public enum animationStep
    {
        None = 0,

        Logo_Show,

        Delay,

        End,
    }

    public UIRoot uiRoot;
    public Camera uiCamera;
    public Animation splashAnimation;

    bool isStart = false;

    public UITexture logo_1;
    public UITexture logo_2;

    public UITexture bg_1;
    public UITexture bg_2;

    float animationEndTime = 0.5f;
    float animationTimer = 0f;

    UITexture logo;
    animationStep mStep;

    public float ManualHeight = 640f;
    public float ManualWidth = 1136f;

    #region awake
    void Awake()
    {
        float normalizedViewY = 0.0f;
        float normalizedViewX = 0.0f;
        float normalizedViewHeight = 1.0f;
        float normalizedViewWidth = 1.0f;

        // On a screen narrower than the design ratio, viewport height shrinks and is centered
        // vertically; otherwise width shrinks. Example: 1024x768 against 1136x640 gives a height
        // of 1024*640/1136/768, rounded to 0.751, and Y = 0.1245.
        if (((float)Screen.width / (float)Screen.height) < (ManualWidth / ManualHeight))
        {
            normalizedViewHeight = Mathf.RoundToInt((((float)Screen.width * (ManualHeight / ManualWidth)) / (float)Screen.height) * 1000f) /1000f;
            normalizedViewY = (1.0f - normalizedViewHeight) / 2.0f;
        }
        else
        {
            normalizedViewWidth = Mathf.RoundToInt((((float)Screen.height * (ManualWidth / ManualHeight)) / (float)Screen.width) * 1000f)/1000f;
            normalizedViewX = (1.0f - normalizedViewWidth) / 2.0f;
        }
        Util.SetScissorRect(uiCamera, new Rect(normalizedViewX, normalizedViewY, normalizedViewWidth, normalizedViewHeight));
    }
    #endregion

    public void Start()
    {
        isStart = true;

        SetStep(animationStep.Logo_Show);

        EAAnalytics.instance.init();

        /// 광고 초기화
        EAAdvertisements.instance.init();
    }

    void SetStep(animationStep step)
    {
        mStep = step;
        animationTimer = 0f;

        switch (mStep)
        {
            case animationStep.Logo_Show:
                animationEndTime = 2.1f;

                logo_2.alpha = 0f;

                break;

            case animationStep.Delay:
                animationEndTime = 0.4f;
              
                break;

            case animationStep.End:
                isStart = false;
                GoToLobby();
                break;
        }
    }

    void SetNextStep()
    {
        // Relies on the enum values being consecutive: Logo_Show, then Delay, then End.
        SetStep(mStep + 1);
    }

    public void GoToLobby()
    {
        Application.LoadLevel("TitleScene");
    }

    #region Update
    public void LateUpdate()
    {
        if (isStart)
        {
            animationTimer += Time.deltaTime;

            float t = Mathf.Min(animationTimer / animationEndTime, 1f);

            switch (mStep)
            {
                case animationStep.Logo_Show:
                    // Within the 2.1 s step, the first 0.44 of normalized time fades the logo in
                    // with sine easing. From 0.44 to 0.56 the logo stays fully visible, and the
                    // last 0.44 fades it out.
                    if (t <= (1.1f / 2.5f))
                    {
                        t = Mathf.Min(Ease.sineOut(t / (1.1f / 2.5f)), 1f);
                    }
                    else if (t >= (1.4f / 2.5f))
                    {
                        t = 1f - Mathf.Min( Ease.sineOut((t - (1.4f / 2.5f)) / (1.1f / 2.5f)), 1f);
                    }
                    else
                    {
                        t = 1f;
                    }

                    logo_2.alpha = t;

                    break;

                case animationStep.Delay:
                    bg_2.alpha = 1 - t;
                    
                    break;
            }

            // t is clamped to 1, so a step's final value is applied before moving on.
            if (animationTimer > animationEndTime)
            {
                SetNextStep();
            }
        }
    }
    #endregion
}
