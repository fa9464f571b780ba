/*
 * Drives one shop entry whose behaviour depends on the inspector-set cellType. In-app products
 * show a store-specific price and open a confirm popup. Ad cells gate a rewarded video behind a
 * ten-minute cooldown, and the boss-ticket cell spends godstones. Show fills the name and price
 * from an EAShopData. Start loads the saved last-ad time for ad cells, hooks the timer's finish to
 * a delayed Refresh and calls Refresh once. The cooldown start lives in m_freeGoldDate and is
 * saved to PlayerPrefs under a key per cell type, so Ad and AdStone cells keep separate cooldowns.
 */
using System;
using System.Globalization;
using UnityEngine;
using Toast.Analytics;

public class EAShopCell : MonoBehaviour {
    public UILabel m_nameLabel;
    public UILabel m_priceLabel;

    public CellType cellType;

    public dhUISpriteButton m_button;

    public TimerUI m_timerUI;

    /// <summary>
    /// Set only by Show. The in-app branch of onClickBuyButton and the non-Ad branch of
    /// onClickInfoButton both read it, so they need Show to have run first.
    /// </summary>
    private EAShopData m_data;

    /// <summary>
    /// Time of the last successful ad view. DateTime.MinValue means no view has been recorded,
    /// which Refresh treats as available.
    /// </summary>
    private DateTime m_freeGoldDate = DateTime.MinValue;

    /// <summary>
    /// Godstones taken for each boss ticket bought in onClickBuyButton.
    /// </summary>
    private int BUY_BOSSTICKET_PRICE = 5;


    public enum CellType {
        Inapp,
        Ad,
        AdStone,
        BossTicket,
        None
    }


    public void Show (EAShopData data) {
        m_data = data;

        if (m_nameLabel)
            m_nameLabel.text = data.name;

        // OneStore prices get a fixed KRW prefix, and the label is left unchanged when no product
        // detail is found. Other stores use the currency code that BillingManager reports.
        if (Config.store == Config.Store.oneStore) {
            OneStore.ProductDetail product = OneStoreIapManger.Instance.GetProductDetail (data.oneInappID);
            if (product != null) {
                if (m_priceLabel)
                    m_priceLabel.text = string.Format ("KRW {0}", product.price);
            }
        } else {
            BillingManager.ProductDetailInfo detailInfo = BillingManager.GetProductDetailInfo (data.inappID);
            if (m_priceLabel)
                m_priceLabel.text = string.Format ("{0} {1}", detailInfo.priceCurrencyCode, detailInfo.price);
        }
    }

    private void Start () {
        if (cellType == CellType.Ad || cellType == CellType.AdStone) {
            loadFreeGoldDate ();

            // When the countdown ends, Unity's Invoke by method name runs Refresh one second later
            // to re-check whether the ad is ready.
            m_timerUI.setFinishedCallback (() => {
                Invoke ("Refresh", 1f);
            });
        }

        if (cellType == CellType.Ad) {
            // Mathf.Min caps the lookup key at the table's entry count, so a tower value above
            // that count reads the entry keyed by the count.
            EATowerData towerData = EATowerTable.GetData (Mathf.Min (EATowerTable.Datas.Count, EAUser.Instance.tower));
            if (m_nameLabel && towerData != null)
                m_nameLabel.text = string.Format (LangPack.Get ("Shop_FreeAd"), towerData.AdRewardGold);
        }

        Refresh ();
    }


    public void Refresh () {
        if (cellType == CellType.Ad || cellType == CellType.AdStone) {
            // Skipped while the timer runs, so the lock state set when the countdown started stays
            // until the finish callback refreshes.
            if (m_timerUI && !m_timerUI.isPlay ()) {
                TimeSpan timeSpan = DateTime.Now - m_freeGoldDate;

                bool isLocked = false;

                int limitSeconds = 600;        // 10 minute

                // Unlocked when no view was ever recorded or more than 600 seconds have passed,
                // and only if a rewarded video is ready. Example: a last view 400 s ago leaves 200
                // s, so the else branch restarts the timer toward m_freeGoldDate plus ten minutes.
                if ((m_freeGoldDate == DateTime.MinValue || limitSeconds < timeSpan.TotalSeconds) && EAAdvertisements.instance.isReady ("rewardedVideo")) {
                    m_timerUI.m_timerLabel.text = LangPack.Get ("ShowAdvertisement");
                } else {
                    isLocked = true;

                    // The cell is also locked when the cooldown is over but no ad is ready. In
                    // that case the remaining time is zero or less, so the timer label is hidden
                    // instead of counting down.
                    if (0 < limitSeconds - (int)timeSpan.TotalSeconds) {
                        m_timerUI.Reset ();
                        m_timerUI.startTimer (m_freeGoldDate.AddMinutes (10), 1f);
                        m_timerUI.m_timerLabel.gameObject.SetActive (true);
                    } else {
                        m_timerUI.m_timerLabel.gameObject.SetActive (false);
                    }
                }

                if (m_button) {
                    m_button.Button.enabled = !isLocked;
                    m_button.Sprite.spriteName = isLocked ? "btn_lock" : "btn_yellow_s";
                }
            }
        }
    }


    public void onClickBuyButton () {
        SoundManager.instance.PlaySound (SoundManager.SoundType.effect, "btn_main");

        if (cellType == CellType.Ad || cellType == CellType.AdStone) {
            EAAdvertisements.instance.ShowAd (true, (adSuccess) => {
                if (adSuccess) {
                    // The cooldown starts from the moment the ad completes, and the reward is
                    // granted only when adSuccess is true.
                    m_freeGoldDate = DateTime.Now;
                    saveFreeGoldDate ();

                    EAUser.Instance.addAchievementValue (EAAchievementData.AchievementType.ShowAd);


                    if (cellType == CellType.Ad) {
                        EATowerData towerData = EATowerTable.GetData (Mathf.Min (EATowerTable.Datas.Count, EAUser.Instance.tower));

                        EAUser.Instance.AddGold (towerData.AdRewardGold);

                        CommonAlertPopupData popupData = new CommonAlertPopupData (string.Format ( LangPack.Get ("RewardAdvertisementGold"), towerData.AdRewardGold ));
                        PopupUI.ShowPopup (PopupType.CommonAlertPopup, popupData);

                        GameAnalytics.traceEvent ("Advertisement", "Advertisement_View", "FreeGoldAD", string.Empty, 1, 0);

                    } else if (cellType == CellType.AdStone) {
                        // Grants two of item 8 and shows that same item in the reward popup.
                        EAUser.Instance.AddItem (8, 2);

                        EAParceOutRewardPopupData popupData = new EAParceOutRewardPopupData (EAItemTable.GetData(8));
                        PopupUI.ShowPopup (PopupType.EAParceOutRewardPopup, popupData);


                        GameAnalytics.traceEvent ("Advertisement", "Advertisement_View", "FreeStoneAD", string.Empty, 1, 0);
                    }

                    // The new m_freeGoldDate is under 600 seconds old, so Refresh locks the button
                    // and starts the countdown.
                    Refresh ();
                }
            }, "rewardedVideo");

        } else if (cellType == CellType.BossTicket) {
            // The godstones are taken first. The ticket is added only in the callback handed to
            // the popup.
            if (EAUser.Instance.UseGodStone(BUY_BOSSTICKET_PRICE)) {
                PopupUI popupUI = PopupUI.ShowPopup(PopupType.BuyBossTicketPopup, null, () => {
                    WeekRaidTicketManager.Instance.AddWeekRaidTicket(1);

                    SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_buy");
                }, null);

                // The popup's default OK sound is turned off because the callback plays its own
                // buy sound.
                popupUI.isPlayClickOkSound = false;
            } else {
                CommonAlertPopupData popupData = new CommonAlertPopupData(LangPack.Get("LackGodStone"));
                PopupUI.ShowPopup(PopupType.CommonAlertPopup, popupData);
            }

        } else {
            EAProductConfirmPopupData productConfirmPopupData = new EAProductConfirmPopupData (m_data);
            PopupUI.ShowPopup (PopupType.EAProductConfirmPopup, productConfirmPopupData);
        }
    }

    public void onClickInfoButton () {
        SoundManager.instance.PlaySound (SoundManager.SoundType.effect, "btn_main");

        if (cellType == CellType.Ad) {
            PopupUI.ShowPopup (PopupType.EAFreeGoldAdInfoPopup);
        } else {
            // Data with id 5 gets its own info popup instead of the generic one. This branch reads
            // m_data, so it needs Show to have set it.
            if (m_data.id == 5) {
                PopupUI.ShowPopup(PopupType.ShopGodStoneInfoPopup);
            } else {
                EAProductInfoPopupData popupData = new EAProductInfoPopupData(m_data);
                PopupUI.ShowPopup(PopupType.EAProductInfoPopup, popupData);
            }
        }
    }


    #region PlayerPrefs
    private string _getFreeDateKey () {
        // The key joins the shared base key with the enum name, so each cell type stores its own
        // date.
        return string.Format ("{0}_{1}", EAUser.EA_FREEGOLDDATE_KEY, cellType);
    }

    private void loadFreeGoldDate () {
        string dateString = PlayerPrefs.GetString (_getFreeDateKey ());
        // An empty or missing entry leaves m_freeGoldDate at MinValue, which means no ad view is
        // recorded.
        if (0 < dateString.Length)
            m_freeGoldDate = Util.ParseSavedTime (dateString);
    }

    private void saveFreeGoldDate () {
        // Written with the invariant culture so the stored text does not depend on the device
        // locale. loadFreeGoldDate reads it back through Util.ParseSavedTime.
        PlayerPrefs.SetString (_getFreeDateKey (), m_freeGoldDate.ToString (CultureInfo.InvariantCulture));
    }
    #endregion
}
