/*
 * Fetches the device's pending reward messages from a server, keeps them in a singleton manager,
 * and claims a message's reward. LoadDatas posts the device id and replaces the message list from
 * the JSON reply. EAMessage.onReward asks the manager to confirm a claim with the server. Only
 * when the server answers with result 1 is the message removed and the gold, item, animal or god
 * stone reward granted to the user. A busy indicator is shown around each request, and a Server
 * Error popup appears on failure.
 */
using MiniJSON;
using System.Collections.Generic;
using UnityEngine;

public class EAMessage : Nullable
{
    public enum MessageType
    {
        Gold,
        Item,
        Animal,
        GodStone,
        None,
    }

    public int ID { get; protected set; }
    public int ItemID { get; protected set; }
    public int Value { get; protected set; }

    public MessageType messageType { get; protected set; }

    /// <summary>
    /// MiniJSON parses whole numbers as long, so each value is unboxed to long before narrowing to
    /// int; a missing key throws KeyNotFoundException. MessageType comes from its integer position,
    /// so 2 is Animal.
    /// </summary>
    public EAMessage(Dictionary<string, object> dict)
    {
        ID = (int)(long)dict["ID"];
        ItemID = (int)(long)dict["ItemID"];
        Value = (int)(long)dict["Value"];
        messageType = (MessageType)(int)(long)dict["MessageType"];
    }

    public void onReward(System.Action finishCallback)
    {
        // The reward is applied inside the server callback, so nothing is granted unless the claim
        // succeeds, and finishCallback is skipped on failure.
        EAMessageManager.Instance.onRewardMessage(ID, (success)=>
        {
            if (success)
            {
                if (messageType == MessageType.Gold)
                {
                    EAUser.Instance.AddGold(Value);
                    EALobbyUI.Instance.Refresh();
                }
                else if (messageType == MessageType.Item)
                {
                    EAUser.Instance.AddItem(ItemID, Value);
                }
                else if (messageType == MessageType.Animal)
                {
                    // Value is the number of copies added, and each copy gets a fresh key from
                    // UseAnimalKey.
                    for(int i=0; i<Value; ++i)
                    {
                        EAUser.Instance.AddAnimal(new EAAnimal(EAAnimalTable.GetData(ItemID), EAUser.Instance.UseAnimalKey()), true);
                    }
                }
                else if (messageType == MessageType.GodStone)
                {
                    EAUser.Instance.AddGodStone(Value);
                }

                if(finishCallback!=null)
                {
                    finishCallback();
                }
            }
        });
        
    }
}

public class EAMessageManager : Nullable
{
    public EAMessageManager() { }
    static EAMessageManager _instance = null;
    /// <summary>
    /// Created on first access, after which every caller shares this one manager and its message
    /// list.
    /// </summary>
    public static EAMessageManager Instance
    {
        get
        {
            if (_instance == null)
                _instance = new EAMessageManager();
            return _instance;
        }
    }

    List<EAMessage> m_messages = new List<EAMessage>();
    public List<EAMessage> messages
    {
        get
        {
            return m_messages;
        }
    }

    public void LoadDatas()
    {
        CommonIndicatorManager.instance.Show();
        WWWForm form = new WWWForm();
        form.AddField("deviceId", EAWWW.instance.GetDeviceID());
        EAWWW.instance.Send("http://messages.example/youranimal_message.php", form, (success, data) => {

            CommonIndicatorManager.instance.Hide();

            // A successful reply with an empty body leaves the current list untouched and shows no
            // popup. A failed request shows the popup.
            if (!success || 0 < data.Length)
            {
                if (success)
                {
                    // The old list is cleared before parsing, so the reply fully replaces it.
                    m_messages.Clear();
                    var dict = Json.Deserialize(data) as Dictionary<string, object>;
                    var list = dict["list"] as List<object>;
                    foreach (Dictionary<string, object> msg in list)
                    {
                        EAMessage pMsg = new EAMessage(msg);
                        m_messages.Add(pMsg);
                    }
                }
                else
                {
                    CommonAlertPopupData alertPopData = new CommonAlertPopupData("Server Error");
                    PopupUI.ShowPopup(PopupType.CommonAlertPopup, alertPopData);
                }
            }
        });
    }

    public void onRewardMessage(int id, System.Action<bool> finishCallback)
    {
        CommonIndicatorManager.instance.Show();
        WWWForm form = new WWWForm();
        form.AddField("MessageID", id);

        EAWWW.instance.Send("http://messages.example/youranimal_messageReward.php", form, (success, data) => {

            CommonIndicatorManager.instance.Hide();
            bool isFail = false;

            if (success)
            {
                var dict = Json.Deserialize(data) as Dictionary<string, object>;
                int result = (int)(long)dict["Result"];
                // Result 1 means the server accepted the claim; any other value counts as a
                // failure.
                if (result == 1)
                {
                    //메세지 통과
                    for(int i=0; i<m_messages.Count; ++i)
                    {
                        if(m_messages[i].ID == id)
                        {
                            // Only the first message with this id is removed. The break right
                            // after RemoveAt means the shifted indices are never visited.
                            m_messages.RemoveAt(i);
                            EALobbyUI.Instance.UpdateMessageBadge();
                            break;
                        }
                    }
                }
                else
                {
                    isFail = true;
                }
            }
            else
            {
                isFail = true;
            }

            // The callback runs before the failure popup and receives true only when the request
            // succeeded and Result was 1.
            if (finishCallback != null) { finishCallback(!isFail); }

            if (isFail)
            {
                CommonAlertPopupData alertPopData = new CommonAlertPopupData("Server Error");
                PopupUI.ShowPopup(PopupType.CommonAlertPopup, alertPopData);
            }
        });
    }
}
