/*
 * Purchase confirmation popup for one shop entry. On open it shows the entry's name and a
 * localized price, taken either from the OneStore catalog or from BillingManager, depending on
 * Config.store. The buy button goes through the same store branch. The OneStore callback only logs
 * analytics and closes the popup. The other path sends the purchase token to the server through
 * EAWWW, and grants the rewards only when the server's JSON reports success 1.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using OneStore;
using Toast.Analytics;

public class EAProductConfirmPopupData : PopupData
{
    public EAShopData ShopData;

    public EAProductConfirmPopupData(EAShopData shopData)
    {
        ShopData = shopData;
    }
}

public class EAProductConfirmPopup : PopupUI
{
    public UILabel m_descLabel;
    public UILabel m_priceLabel;

    /// <summary>
    /// Set only when typed data arrives; onClickBuyButton reads it without a null check, so it
    /// assumes the popup was opened with EAProductConfirmPopupData.
    /// </summary>
    private EAShopData m_shopData;

    public override void SetPopupInfo (PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        EAProductConfirmPopupData data = popupData is EAProductConfirmPopupData ? (EAProductConfirmPopupData)popupData : null;

        if (null != data)
        {
            m_shopData = data.ShopData;

            if (m_descLabel)
            {
                m_descLabel.text = string.Format(LangPack.Get("ProductConfirmTitle"), data.ShopData.name);
            }

            if (Config.store == Config.Store.oneStore)
            {
                ProductDetail product = OneStoreIapManger.Instance.GetProductDetail(data.ShopData.oneInappID);

                // If the OneStore catalog has no entry for the id, the price label keeps whatever
                // text it had.
                if (null != product && m_priceLabel)
                {
                    m_priceLabel.text = string.Format("KRW {0}", product.price);
                }
            }
            else
            {
                BillingManager.ProductDetailInfo product = BillingManager.GetProductDetailInfo(data.ShopData.inappID);

                if (m_priceLabel)
                {
                    // The price is shown as currency code then price, for example "USD 0.99".
                    m_priceLabel.text = string.Format("{0} {1}", product.priceCurrencyCode, product.price);
                }
            }
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public void onClickBuyButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        if (Config.store == Config.Store.oneStore)
        {
            OneStoreIapManger.Instance.BuyProduct(m_shopData, (bool success) =>
            {
                GameAnalytics.tracePurchase(m_shopData.inappID, m_shopData.priceUsd, m_shopData.priceUsd, "USD");
                GameAnalytics.traceEvent("Purchase", "Purchase_InApp", "OneInApp", m_shopData.inappID, m_shopData.priceUsd);
                HideUI();
            });
        }
        else
        {
            BillingManager.Purchase(m_shopData.inappID, (UM_PurchaseResult result) =>
            {
                if (result.isSuccess)
                {
                    // The indicator stays up from here until the receipt request calls back.
                    CommonIndicatorManager.instance.Show();

                    EAWWW.instance.SendReceipt(m_shopData.inappID, result.Google_PurchaseInfo.Token, (success, data) =>
                        {
                            CommonIndicatorManager.instance.Hide();

                            // An empty server response skips both the reward and the error alert;
                            // the indicator has already been hidden.
                            if (0 < data.Length)
                            {
                                if (success == true)
                                {
                                    var dictionary = MiniJSON.Json.Deserialize(data) as Dictionary<string, object>;
                                    var result_dic = dictionary["result"] as Dictionary<string, object>;
                                    // MiniJSON returns whole numbers as long, so the boxed value
                                    // has to be unboxed as long before narrowing to int.
                                    int paylog_status = (int)((long)result_dic["success"]);
                                    if (paylog_status == 1)
                                    {
                                        // RewardIds and RewardValues are parallel arrays. For Item
                                        // rewards each pair adds RewardValues[i] of item
                                        // RewardIds[i]. For GodStone rewards only the values are
                                        // summed into the stone balance, so two entries of 50 and
                                        // 30 give 80 stones.
                                        for (int i = 0; i < m_shopData.RewardIds.Length; ++i)
                                        {
                                            if (m_shopData.rewardType == EAShopData.RewardType.Item)
                                            {
                                                EAUser.Instance.AddItem(m_shopData.RewardIds[i], m_shopData.RewardValues[i]);
                                            }
                                            else if (m_shopData.rewardType == EAShopData.RewardType.GodStone)
                                            {
                                                EAUser.Instance.AddGodStone(m_shopData.RewardValues[i]);
                                            }
                                        }

                                        GameAnalytics.tracePurchase(m_shopData.inappID, m_shopData.priceUsd, m_shopData.priceUsd, "USD");
                                        GameAnalytics.traceEvent("Purchase", "Purchase_InApp", "InApp", m_shopData.inappID, m_shopData.priceUsd);
                                    }
                                    else
                                    {
                                        // A server reply without success 1 raises a generic alert,
                                        // and this popup stays open in every outcome of this store
                                        // path.
                                        CommonAlertPopupData alertData = new CommonAlertPopupData("Server Error");
                                        PopupUI.ShowPopup(PopupType.CommonAlertPopup, alertData);
                                    }
                                }
                                else
                                {
                                    CommonAlertPopupData alertData = new CommonAlertPopupData("Server Error");
                                    PopupUI.ShowPopup(PopupType.CommonAlertPopup, alertData);
                                }
                            }
                        });
                }
                else
                {
                    Debug.Log("Purchase Fail");
                }
            });
        }
    }
}
