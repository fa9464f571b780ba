/*
 * Drives one card of a pairing minigame. It shows a face chosen from its data, moves by a position
 * tween, flips by squashing one panel's X scale to zero and growing the other, and fades a success
 * or fail icon. cardStatus gates input: only a Back card raises OnSelect, Flip marks the card busy
 * while animating, and _Flip sets the side now showing when it ends. A failed card fades its icon
 * and then flips itself back.
 */
using UnityEngine;
using System.Collections;
using System;
using SGuard;

public class LZCard : MonoBehaviour
{
    public enum CardStatus
    {
        Back,
        Front,
        Flip,
        Success
    }
    public AnimationCurve moveCurve;
    public TweenPosition tweenPosition;
    public Transform backPanel;
    public Transform frontPanel;
    public UILabel descLabel;
    public UISprite m_frontSprite;
    public UISprite m_successIcon;
    public UISprite m_failIcon;
    Coroutine mFlipRoutine = null;

    public LZCardData cardData { get; private set; }

    public event Action<LZCard> OnSelect;
    public event Action<CardStatus> OnStatusChange;
    public CardStatus cardStatus { get; private set; }

    /// <summary>
    /// isFront means the front was showing when the flip began. The 0.4 s run is split in halves,
    /// each eased by sineOut: the first shrinks the visible panel's X scale from 1 to 0, the second
    /// grows the hidden one from 0 to 1.
    /// </summary>
    IEnumerator _Flip(bool isFront, Action endCallBack = null)
    {
        yield return null;
        float flipTime = 0.4f;
        float flipTimer = 0f;

        while (flipTimer < flipTime)
        {
            flipTimer += Time.deltaTime;

            float t = Mathf.Min(flipTimer / flipTime, 1f);

            if (t <= 0.5f)
            {
                t = Mathf.Min(Ease.sineOut(t / 0.5f), 1f);
                if(isFront)
                {
                    frontPanel.localScale = new Vector3(1f - t, 1f, 1f);
                    backPanel.localScale = new Vector3(0f, 1f, 1f);
                }
                else
                {
                    backPanel.localScale = new Vector3(1f - t, 1f, 1f);
                    frontPanel.localScale = new Vector3(0f, 1f, 1f);
                }
            }
            else
            {
                t = Mathf.Min(Ease.sineOut((t - 0.5f) / 0.5f), 1f);
                if (isFront)
                {
                    frontPanel.localScale = new Vector3(0f, 1f, 1f);
                    backPanel.localScale = new Vector3(t, 1f, 1f);
                }
                else
                {
                    backPanel.localScale = new Vector3(0f, 1f, 1f);
                    frontPanel.localScale = new Vector3(t, 1f, 1f);
                }
            }

            yield return null;
        }

        // Final scales are set exactly, whatever the last eased frame reached.
        if (!isFront)
        {
            frontPanel.localScale = Vector3.one;
            backPanel.localScale = new Vector3(0f, 1f, 1f);
        }
        else
        {
            backPanel.localScale = Vector3.one;
            frontPanel.localScale = new Vector3(0f, 1f, 1f);
        }

        // Status becomes the side now showing, which lets taps through again when it is Back; the
        // callback runs after this change.
        if (isFront)
            cardStatus = CardStatus.Back;
        else
            cardStatus = CardStatus.Front;

        if (endCallBack != null)
            endCallBack();
    }

    /// <summary>
    /// Null data hides the card. Otherwise the front sprite and amount label follow the reward
    /// type, and any status but Back, Flip included, shows the front with no animation. Both icons
    /// are cleared and the status is stored even for null data.
    /// </summary>
    public void SetCardData(LZCardData cardData, CardStatus cardStatus = CardStatus.Back)
    {
        this.cardData = cardData;

        if(cardData != null)
        {
            gameObject.SetActive(true);

            if (cardData.reward == LZCardData.RewardType.fail)
            {
                descLabel.gameObject.SetActive(false);
                m_frontSprite.spriteName = "puzzle_card_fail";
            }
            else if (cardData.reward == LZCardData.RewardType.gold || cardData.reward == LZCardData.RewardType.godstone)
            {
                // The enum name is the sprite suffix, so renaming gold or godstone changes the
                // sprite looked up.
                m_frontSprite.spriteName = string.Format("puzzle_card_{0}", cardData.reward);

                descLabel.gameObject.SetActive(true);
                descLabel.text = cardData.value.ToString();
            }
            else if(cardData.reward == LZCardData.RewardType.enchantStone)
            {
                // LZCardGame gives enchant stone ids 8 to 12, so ID 8 gives suffix 10 and ID 12
                // gives 50.
                m_frontSprite.spriteName = string.Format("puzzle_card_enchant{0}", (cardData.ID - 7) * 10);

                descLabel.gameObject.SetActive(true);
                descLabel.text = cardData.value.ToString();
            }
            else if (cardData.reward == LZCardData.RewardType.gem)
            {
                m_frontSprite.spriteName = string.Format("puzzle_card_class_{0}", cardData.ID);

                descLabel.gameObject.SetActive(true);
                descLabel.text = cardData.value.ToString();
            }

            if (cardStatus != CardStatus.Back)
            {
                frontPanel.localScale = Vector3.one;
                backPanel.localScale = new Vector3(0f, 1f, 1f);
            }
            else
            {
                backPanel.localScale = Vector3.one;
                frontPanel.localScale = new Vector3(0f, 1f, 1f);
            }

            m_successIcon.alpha = 0f;
            m_failIcon.alpha = 0f;
        }
        else
        {
            gameObject.SetActive(false);
        }

        this.cardStatus = cardStatus;
    }

    /// <summary>
    /// Restarts the tween from its beginning on every call, sliding the card over 0.4 s;
    /// moveCallback runs when it finishes.
    /// </summary>
    public void MovePosition(Vector3 startPosition, Vector3 endPosition, Action moveCallback = null)
    {
        tweenPosition.duration = 0.4f;
        tweenPosition.from = startPosition;
        tweenPosition.to = endPosition;
        tweenPosition.SetOnFinished(delegate()
        {
            if (moveCallback != null)
                moveCallback();
        });
        tweenPosition.ResetToBeginning();
        tweenPosition.PlayForward();
    }

    /// <summary>
    /// The direction comes from the status before it is set to Flip, and Flip keeps taps ignored
    /// until the coroutine ends.
    /// </summary>
    public void Flip(Action endCallback = null)
    {
        CardStatus tempStatus = cardStatus;
        cardStatus = CardStatus.Flip;
        StartCoroutine(_Flip(tempStatus == CardStatus.Front, endCallback));
    }

    public void OnClikCard()
    {
        Debug.Log("OnClikCard : " + gameObject.name + " status : " + cardStatus);
        // Only a Back card reports a tap, so a face-up or flipping card cannot be picked again.
        if (cardStatus == CardStatus.Back && OnSelect != null)
            OnSelect(this);
    }

    public void Success()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.combo_1.ToString(), false);
        StartCoroutine(ShowEffect(m_successIcon));
    }

    public void Fail()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_fail.ToString(), false);
        // Once the fail icon fades, the card, now Front, flips back to Back and can be picked
        // again.
        StartCoroutine(ShowEffect(m_failIcon, delegate()
        {
            // FailEnd
            Debug.Log("FailEnd");
            Flip();
        }));
    }

    /// <summary>
    /// Alpha follows moveCurve over 0.4 s, is reset to zero, and endAction runs 0.1 s later.
    /// </summary>
    IEnumerator ShowEffect(UISprite effect, Action endAction = null)
    {
        float effectTime = 0.4f;
        float effectTimer = 0f;

        while (effectTimer < effectTime)
        {
            effectTimer += Time.deltaTime;

            float t = Mathf.Clamp01(effectTimer / effectTime);

            effect.alpha = moveCurve.Evaluate(t);

            yield return null;
        }

        effect.alpha = 0f;

        yield return new WaitForSeconds(0.1f);

        if (endAction != null)
            endAction();

    }
}
