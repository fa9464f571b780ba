/*
 * Runs a pair-matching minigame on a rowCount by colCount grid of LZCard objects. Awake creates
 * the cards once; Show resets and enters Ready, where _CreateCardDatas rolls reward data and
 * _Ready puts each data on two cards, fills the rest with fail data, shuffles them and deals them
 * with BatchCard. The last card's arrival switches to Start. Taps reach SelectCard, and after the
 * second card flips, _Calc matches or fails the pair. When tries run out, End offers an ad for
 * three more tries once, and the next End shows the game-over effect and result popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LZCardGame : MonoBehaviour
{
    /// <summary>
    /// Tries granted by Reset; each pair attempt spends one.
    /// </summary>
    public const int DEFAULT_REMAIN_COUNT = 7;

    public enum GameStatus
    {
        Ready,
        Start,
        End,
    }

    public GameObject ADPopup;
    public GameObject ResultPopup;
    public Spine.Unity.SkeletonAnimation gameOverEffect;
    public GameObject emptyText;
    /// <summary>
    /// Per reward type: how many pairs it may take and weighted value ranges, looked up through
    /// GetRewardRatio.
    /// </summary>
    public List<RewardRatio> rewardRatio = new List<RewardRatio>();
    public int rowCount = 5;
    public int colCount = 5;
    public Transform gamePanel;
    public UILabel remainCountLabel;
    public GameObject cardPrefab;
    public List<LZCard> gameCards = new List<LZCard>();
    public List<LZCard> selectedCards = new List<LZCard>();
    public List<LZCard> successCards = new List<LZCard>();
    public List<LZCard> successCardsForPopup = new List<LZCard>();
    public List<LZCardData> currentCardDatas = new List<LZCardData>();
    public Vector3 leftBottom;
    public float xMargin;
    public float yMargin;

    public event Action<LZCardData> OnSuccess;

    /// <summary>
    /// Item id chances for gem and enchant stone cards, walked in order by _CreateCardDatas; they
    /// add up to 1.
    /// </summary>
    private static float[] m_itemRates = {0.5f,
		0.3f,
		0.1f,
		0.07f,
		0.03f};
    /// <summary>
    /// Lets _End show the ad offer once per round; Reset and Show clear it.
    /// </summary>
    bool isShowADPopup = false;
    int successCount = 0;
    public Spine.Unity.SkeletonAnimation m_startEffectSpine;

    /// <summary>
    /// Returns the first entry of the given type; with none it outputs a default RewardRatio and
    /// false, and _CreateCardDatas then skips that type.
    /// </summary>
    public bool GetRewardRatio(LZCardData.RewardType type, out RewardRatio getData)
    {
        for (int i = 0; i < rewardRatio.Count; i++)
        {
            if (rewardRatio[i].type == type)
            {
                getData = rewardRatio[i];
                return true;
            }
        }

        getData = new RewardRatio();
        return false;
    }

    public int cardCount
    {
        get
        {
            return rowCount * colCount;
        }
    }
    public GameStatus gameStatus { get; private set; }
    public int remainCount { get; private set; }

    private bool _inited = false;
    private Coroutine mStatusCoroutine = null;


    /// <summary>
    /// Creates cardCount cards once, parked at y 9999 with null data, which also deactivates them;
    /// each tap reaches SelectCard through OnSelect.
    /// </summary>
    void Awake()
    {
        if (!_inited)
        {
            for (int i = 0; i < cardCount; i++)
            {
                GameObject obj = GameObject.Instantiate(cardPrefab);
                obj.transform.parent = gamePanel;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = new Vector3(0, 9999, 0);
                LZCard card = obj.GetComponent<LZCard>();
                card.OnSelect += SelectCard;
                card.SetCardData(null, LZCard.CardStatus.Back);

                gameCards.Add(card);
            }

            _inited = true;
        }
    }

    void Start()
    {
        ShowStartAnimation();
    }

    public void ShowStartAnimation()
    {
        Reset();
        ADPopup.gameObject.SetActive(false);
        ResultPopup.gameObject.SetActive(false);
        gameOverEffect.gameObject.SetActive(false);
        Show(true);
    }

    /// <summary>
    /// With reset true play restarts at Ready, which deals a new board; with reset false the
    /// current status is kept and its handler runs again.
    /// </summary>
    public void Show(bool reset = true)
    {
        if (reset)
            Reset();
        SoundManager.instance.StopBgm();

        if (PlayerPrefsManager.IsOnMusic())
            SoundManager.instance.PlayBgm(SoundManager.SoundType.bgm, SoundManager.bgmSoundName.minigame_bgm.ToString(), 1.0f);
        isShowADPopup = false;
        ADPopup.gameObject.SetActive(false);
        ResultPopup.gameObject.SetActive(false);
        gameOverEffect.gameObject.SetActive(false);
        if (mStatusCoroutine != null)
        {
            StopCoroutine(mStatusCoroutine);
            mStatusCoroutine = null;
        }
        remainCountLabel.text = remainCount.ToString();
        gameObject.SetActive(true);
        _SetGameStatus(gameStatus);
    }


    /// <summary>
    /// Only when a scene transform exists does the transition run, then this object is destroyed
    /// and the lobby and main music return; otherwise nothing happens.
    /// </summary>
    public void Hide()
    {
        if (EALobbyUI.Instance.m_sceneTransform)
            EALobbyUI.Instance.m_sceneTransform.Show(EADungeonRewardPopup.Type.Puzzle, delegate()
            {
                gameObject.SetActive(false);
                Destroy(gameObject);
                EALobbyUI.Instance.Show();

                SoundManager.instance.StopBgm();

                if (PlayerPrefsManager.IsOnMusic())
                    SoundManager.instance.PlayBgm(SoundManager.SoundType.bgm, "bgm_main", 1.0f);

            });

    }

    /// <summary>
    /// The first pick of a pair spends a try and is refused when none remain. The second pick's
    /// flip calls _Calc when it ends, and a third pick is ignored until _Calc clears the list.
    /// </summary>
    public void SelectCard(LZCard card)
    {
        if (gameStatus != GameStatus.Start)
            return;

        if (selectedCards.Count < 2)
        {
            if (selectedCards.Count == 0)
            {
                if (remainCount < 1)
                    return;

                remainCount--;
                remainCountLabel.text = remainCount.ToString();
            }
            SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.throwSound.ToString(), false);
            selectedCards.Add(card);

            if (selectedCards.Count == 1)
                card.Flip();
            else
                card.Flip(_Calc);
        }
    }

    /// <summary>
    /// cardData is compared by reference: _Ready gives both cards of a pair one instance and each
    /// fail card its own, so two fail cards never match. The list is cleared at once, so new picks
    /// are possible while a failed pair is still fading and flipping back.
    /// </summary>
    void _Calc()
    {
        if (selectedCards.Count == 2 && selectedCards[0].cardData == selectedCards[1].cardData)
        {
            SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_success.ToString(), false);
            _Success();

        }
        else
        {
            SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_fail.ToString(), false);
            _Fail();
        }

        selectedCards.Clear();

        // Running out of tries ends the round after a match or a miss alike.
        if (remainCount < 1)
            _SetGameStatus(GameStatus.End);
    }

    /// <summary>
    /// The matched data fills the first inactive slot in each display list; with every slot active
    /// nothing is shown but the match still counts. Reset frees the slots because null data
    /// deactivates a card.
    /// </summary>
    void _Success()
    {
        if (selectedCards.Count > 0)
        {
            for (int i = 0; i < successCards.Count; i++)
            {
                if (!successCards[i].gameObject.activeSelf)
                {
                    successCards[i].gameObject.SetActive(true);
                    successCards[i].SetCardData(selectedCards[0].cardData, LZCard.CardStatus.Front);
                    break;
                }
            }

            for (int i = 0; i < successCardsForPopup.Count; i++)
            {
                if (!successCardsForPopup[i].gameObject.activeSelf)
                {
                    successCardsForPopup[i].gameObject.SetActive(true);
                    successCardsForPopup[i].SetCardData(selectedCards[0].cardData, LZCard.CardStatus.Front);
                    break;
                }
            }

            for (int i = 0; i < selectedCards.Count; i++)
            {
                selectedCards[i].Success();
            }

            if (OnSuccess != null)
            {
                OnSuccess(selectedCards[0].cardData);
            }

            successCount++;
        }
    }

    void _Fail()
    {
        for (int i = 0; i < selectedCards.Count; i++)
            selectedCards[i].Fail();
    }

    /// <summary>
    /// The handler runs before gameStatus is assigned, so inside it gameStatus still holds the
    /// previous value.
    /// </summary>
    void _SetGameStatus(GameStatus status)
    {
        if (mStatusCoroutine != null)
            return;
        Debug.Log("_SetGameStatus : " + status);
        switch (status)
        {
            case GameStatus.Ready:
                _Ready();
                break;

            case GameStatus.Start:
                _Start();
                break;

            case GameStatus.End:
                _End();
                break;
        }

        gameStatus = status;
    }

    /// <summary>
    /// Returns to Ready with seven tries, parks and clears every card, and empties currentCardDatas
    /// so the next _Ready builds fresh data.
    /// </summary>
    public void Reset()
    {
        gameStatus = GameStatus.Ready;
        isShowADPopup = false;
        remainCount = DEFAULT_REMAIN_COUNT;
        selectedCards.Clear();
        for (int i = 0; i < gameCards.Count; i++)
        {
            gameCards[i].SetCardData(null, LZCard.CardStatus.Back);
            gameCards[i].transform.localPosition = new Vector3(0, 9999, 0);
        }

        for (int i = 0; i < successCards.Count; i++)
        {
            successCards[i].SetCardData(null, LZCard.CardStatus.Back);
        }

        for (int i = 0; i < successCardsForPopup.Count; i++)
        {
            successCardsForPopup[i].SetCardData(null, LZCard.CardStatus.Back);
        }

        currentCardDatas.Clear();
        successCount = 0;
    }

    /// <summary>
    /// Stops a deal still running, which works by name because BatchCard was started by name. Data
    /// i goes to cards 2i and 2i+1 while both exist; each leftover card gets its own fail data.
    /// Example: a 5×5 grid with 12 data pairs cards 0–23 and makes card 24 fail; with 10 data,
    /// cards 20–24 are fail.
    /// </summary>
    void _Ready()
    {
        StopCoroutine("BatchCard");
        _CreateCardDatas();

        int i = 0;
        for (; i < currentCardDatas.Count; i++)
        {
            if (i * 2 + 1 >= gameCards.Count)
                break;

            gameCards[i * 2].SetCardData(currentCardDatas[i]);
            gameCards[i * 2 + 1].SetCardData(currentCardDatas[i]);
        }

        for (int j = i * 2; j < gameCards.Count; j++)
        {
            gameCards[j].SetCardData(new LZCardData(LZCardData.RewardType.fail), LZCard.CardStatus.Back);
        }

        LZCard[] playCards = Util.Shuffle(gameCards.ToArray());

        StartCoroutine("BatchCard", playCards);
    }

    /// <summary>
    /// i % rowCount is the column, and each wrap to column 0 moves one yMargin up from leftBottom.
    /// Example with rowCount 5: card 7 lands at leftBottom plus (2·xMargin, yMargin). Each card
    /// slides down from totalHeight above its spot, 0.03 s apart.
    /// </summary>
    IEnumerator BatchCard(LZCard[] cards)
    {
        float yPos = leftBottom.y;
        float xPos = leftBottom.x;

        float totalHeight = yMargin * colCount;
        for (int i = 0; i < cards.Length; i++)
        {
            int row = i % rowCount;

            xPos = leftBottom.x + (row * xMargin);

            if (i != 0 && (row == 0))
            {
                yPos += yMargin;
            }

            yield return new WaitForSeconds(0.03f);

            if (i != cards.Length - 1)
                cards[i].MovePosition(new Vector3(xPos, yPos + totalHeight), new Vector3(xPos, yPos));
            else
            {
                cards[i].MovePosition(new Vector3(xPos, yPos + totalHeight), new Vector3(xPos, yPos), delegate ()
                {
                    _SetGameStatus(GameStatus.Start);
                });
            }
        }
    }

    void _Start()
    {
    }

    /// <summary>
    /// The first End of a round shows the ad offer; the next, after the offer is closed or the
    /// extra tries run out, plays the game over.
    /// </summary>
    void _End()
    {
        if (!isShowADPopup)
        {
            isShowADPopup = true;
            ADPopup.gameObject.SetActive(true);
        }
        else
        {
            StartCoroutine("_GameOver");
        }
    }

    /// <summary>
    /// Waits until the Spine track's end time plus 0.2 s, then picks the sound and empty text by
    /// whether any pair matched before showing the result.
    /// </summary>
    IEnumerator _GameOver()
    {
        gameOverEffect.gameObject.SetActive(true);
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.minigame_fail.ToString(), false);
        // FailEffect
        Spine.TrackEntry track = gameOverEffect.state.SetAnimation(0, "animation", false);
        yield return new WaitForSeconds(track.endTime + 0.2f);
        gameOverEffect.gameObject.SetActive(false);

        if (successCount > 0)
        {
            SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.minigame_clear.ToString(), false);

            emptyText.SetActive(false);
        }
        else
        {
            SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.minigame_fail.ToString(), false);

            emptyText.SetActive(true);
        }

        ResultPopup.gameObject.SetActive(true);
    }

    /// <summary>
    /// Data is built once per round: a non-empty list is kept until Reset. The pair budget is
    /// cardCount / 2, 12 for 5×5, and each configured type takes the smaller of its count and what
    /// remains.
    /// </summary>
    void _CreateCardDatas()
    {
        if (currentCardDatas.Count > 0)
            return;

        int rewardCount = Mathf.FloorToInt(cardCount / 2);

        foreach (LZCardData.RewardType reward in Enum.GetValues (typeof (LZCardData.RewardType)))
        {
            if (reward == LZCardData.RewardType.fail || reward == LZCardData.RewardType.OutOfRange)
                continue;

            RewardRatio ratio;
            if (GetRewardRatio(reward, out ratio))
            {

                int rewardTypeCount = rewardCount >= ratio.count ? ratio.count : rewardCount;

                    long totalRateValue = 0;
                    for (int v = 0; v < ratio.valueRanges.Length; v++)
                    {
                        totalRateValue += ratio.valueRanges[v].ratio;
                    }

                    List<int> values = new List<int>();
                    List<int> itemIds = new List<int>();

                for (int i = 0; i < rewardTypeCount; i++)
                    {
                        // Weighted pick. Example: ratios 60, 30, 10 total 100; rate 75 is not
                        // below 60 but is below 60 + 30, so the second range is used. If none
                        // matches, 0 to 5 is the fallback.
                        int rate = Util.Rand(0, (int)totalRateValue - 1);
                        RewardValueRange valueRange;
                        int prevValue = 0;

                        valueRange.minValue = 0;
                        valueRange.maxValue = 5;

                        for (int v = 0; v < ratio.valueRanges.Length; v++)
                        {
                            if (rate < (ratio.valueRanges[v].ratio + prevValue))
                            {
                            valueRange.minValue = ratio.valueRanges[v].minValue;
                            valueRange.maxValue = ratio.valueRanges[v].maxValue;
                                break;
                            }
                            else
                                prevValue += ratio.valueRanges[v].ratio;
                        }

                        if (valueRange.minValue != valueRange.maxValue)
                        {
                        int value = 0;
                        // A repeat value is redrawn only while the values already drawn inside
                        // [min, max] number no more than max - min; past that a repeat is kept.
                        // values holds one reward type only.
                        do
                        {
                            value = Util.Rand(valueRange.minValue, valueRange.maxValue);
                        }
                        while (values.Contains(value) && values.FindAll(v => valueRange.minValue <= v && v <= valueRange.maxValue).Count <= valueRange.maxValue - valueRange.minValue);

                        values.Add(value);
                        }
                        else
                        {
                            values.Add(valueRange.minValue);
                        }

                        if (reward == LZCardData.RewardType.gem || reward == LZCardData.RewardType.enchantStone)
                        {
                            int sIndex = 1;
                            if (reward == LZCardData.RewardType.enchantStone)
                                sIndex = 8;

                            // rnd is reduced by each rate until one exceeds what is left. Example:
                            // 0.85 passes 0.5 and 0.3, leaving 0.05, which is below 0.1, so o is
                            // 2: gem id 3 or enchant stone id 10.
                            float rnd = UnityEngine.Random.value;
                            for (int o = 0; o < m_itemRates.Length; o++)
                            {
                                if (m_itemRates[o] > rnd)
                                {
                                    itemIds.Add(o + sIndex);
                                    break;
                                }
                                rnd = rnd - m_itemRates[o];
                            }
                        }
                        else
                            itemIds.Add(0);
                    }

                    // values and itemIds are filled in step, one entry per pair.
                    for (int j = 0; j < values.Count; j++)
                        currentCardDatas.Add(new LZCardData(reward, values[j], itemIds[j]));


                rewardCount -= rewardTypeCount;
            }
        }

    }

    public void OnClickClose()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);
        Hide();
    }

    public void OnClickADShow()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

        // Only a completed ad hides the offer, adds three tries and returns to Start; otherwise
        // the offer stays open.
        EAAdvertisements.instance.ShowAd(true, delegate (bool adSuccess) {
            if (adSuccess)
            {
                ADPopup.gameObject.SetActive(false);
                remainCount += 3;
                remainCountLabel.text = remainCount.ToString();
                _SetGameStatus(GameStatus.Start);

                Toast.Analytics.GameAnalytics.traceEvent("Advertisement", "Advertisement_View", "MiniGame", string.Empty, 1, 0);
            }
            
        }, "rewardedVideo");
    }

    public void OnClickADPopupClose()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);

        ADPopup.gameObject.SetActive(false);
        // The offer was already shown this round, so this End runs _GameOver.
        _SetGameStatus(GameStatus.End);
    }
}
