/*
 * Takes a code typed by the user, sends it to a coupon server, and grants the item or god stones
 * the reply names. One fixed code goes instead to SendWoobiCoupon, which posts the user's nickname
 * to a separate endpoint and grants a set amount of item 9. A loading indicator stays on while
 * either request is pending. The validSubmit flag blocks further submits until the reply callback
 * runs. Success and failure are both reported with a confirm popup, and a transport failure on the
 * nickname route shows an alert instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class EACouponPopup : PopupUI {
    public UIInput m_input;

    /// <summary>
    /// Set to false while a request is in flight and back to true in each reply callback, which
    /// stops double submission.
    /// </summary>
    private bool validSubmit = true;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null) {

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public  void onClickOK() {
        // Ignores empty input, and ignores taps while an earlier request has not yet replied.
        if(m_input && validSubmit && 0 < m_input.value.Length) {
            validSubmit = false;

            // This one code skips the coupon server and takes the nickname request path.
            if(m_input.value == "youranimalgameshuttle") {
                SendWoobiCoupon();
            } else {
                CommonIndicatorManager.instance.Show();
                SendCoupon(m_input.value, (bool success, string data) => {
                    CommonIndicatorManager.instance.Hide();
                    validSubmit = true;

                    Debug.Log(data);
                    // The body is parsed before success is checked, since a failed request still
                    // passes on the response text.
                    Dictionary<string, object> dict = MiniJSON.Json.Deserialize(data) as Dictionary<string, object>;
                    
                    if(success) {
                        Dictionary<string, object> result = dict["result"] as Dictionary<string, object>;
                        // MiniJSON parses whole numbers as long, so each number is unboxed as long
                        // before it is narrowed to int.
                        int cResult = (int)(long)result["success"];

                        if(cResult == 1) {
                            int itemID = (int)(long)result["itemId"];
                            int itemValue = (int)(long)result["itemValue"];
                            string itemKey = string.Empty;
                            // IDs 1 to 99 are items and ID 100 is god stones. Any other ID grants
                            // nothing, but the success popup still appears and itemKey stays
                            // empty.
                            if(0 < itemID && 100 > itemID) {
                                EAUser.Instance.AddItem(itemID, itemValue);

                                itemKey = "Coupon_Item";
                            } else if(itemID == 100) {
                                EAUser.Instance.AddGodStone(itemValue);

                                itemKey = "Coupon_GodStone";
                            }

                            // Logs the coupon redemption with its reward category and amount.
                            Toast.Analytics.GameAnalytics.traceEvent("UserTracking", "Action", "Coupon", itemKey, (double)itemValue, 0);

                            // This popup closes only on success, so after a failure the user can
                            // edit the code and try again.
                            HideUI();
                            CommonConfirmPopupData popupData = new CommonConfirmPopupData(LangPack.Get("CouponSuccess"), "OK");
                            PopupUI.ShowPopup(PopupType.CommonConfirmPopup, popupData);

                        } else {

                            CommonConfirmPopupData popupData = new CommonConfirmPopupData(LangPack.Get("CouponFail"), "OK");
                            PopupUI.ShowPopup(PopupType.CommonConfirmPopup, popupData);
                        }
                    } else {

                        CommonConfirmPopupData popupData = new CommonConfirmPopupData(LangPack.Get("CouponFail"), "OK");
                        PopupUI.ShowPopup(PopupType.CommonConfirmPopup, popupData);
                    }
                });
            }
                
            
        }        
    }

    /// <summary>
    /// Posts the player's nickname as a form field. A reply with result 1 grants 100 of item 9, and
    /// any other result counts as a failed coupon.
    /// </summary>
    public void SendWoobiCoupon() {
        CommonIndicatorManager.instance.Show();

        WWWForm form = new WWWForm();
        form.AddField("nickname", EAUser.Instance.Nickname);

        EAWWW.instance.Send("http://rewards.example/youranimal_coupon.php", form, (bool success, string data) => {
            validSubmit = true;
            CommonIndicatorManager.instance.Hide();

            // An empty body is treated like a transport failure and shows the server error alert.
            if(success && 0 < data.Length) {
            
                Dictionary<string, object> jData = MiniJSON.Json.Deserialize(data) as Dictionary<string, object>;

                int result = (int)(long)jData["result"];
            
                if(result == 1) {
                    EAUser.Instance.AddItem(9, 100);
                    Toast.Analytics.GameAnalytics.traceEvent("UserTracking", "Action", "Coupon", string.Empty, (double)100, 0);

                    HideUI();
                    CommonConfirmPopupData popupData = new CommonConfirmPopupData(LangPack.Get("CouponSuccess"), "OK");
                    PopupUI.ShowPopup(PopupType.CommonConfirmPopup, popupData);
                } else {
                    CommonConfirmPopupData popupData = new CommonConfirmPopupData(LangPack.Get("CouponFail"), "OK");
                    PopupUI.ShowPopup(PopupType.CommonConfirmPopup, popupData);
                }
            } else {
                CommonAlertPopupData popupData = new CommonAlertPopupData("Server Error");
                PopupUI.ShowPopup(PopupType.CommonAlertPopup, popupData);
            }
        });
    }

    /// <summary>
    /// A coroutine needs a running MonoBehaviour, so this popup has to stay active until the reply
    /// arrives.
    /// </summary>
    private void SendCoupon(string coupon, System.Action<bool, string> callback) {
        StartCoroutine(GetTextCoupon(coupon, callback));
    }

    private IEnumerator GetTextCoupon(string coupon, System.Action<bool, string> callback) {

        WWWForm form = new WWWForm();
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("gameType", 2); 
        dict.Add("couponNumber", coupon);
        var body = MiniJSON.Json.Serialize(dict);
        var data = System.Text.Encoding.UTF8.GetBytes(body);
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers = form.headers;
        // The server expects JSON, so the Content-Type header is replaced on the header dictionary
        // taken from the form.
        headers["Content-Type"] = "application/json";
        WWW www = new WWW("http://203.0.113.10:8080/Coupon/coupon/checkCouponNumber", data, headers);

        // Waits one frame before the first isDone check.
        yield return null;

        while(!www.isDone) {
            yield return null;
        }

        if(www.error != null) {
            if(callback != null) {
                callback(false, www.text);
            }
            yield break;
        }

        if(callback != null) {
            callback(true, www.text);
        }
    }
}
