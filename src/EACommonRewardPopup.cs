/*
 * Shows the list of rewards earned at the end of a run, plays a win jingle in place of the music,
 * and closes itself after half a second when the data asks for auto retry. SetPopupInfo fills the
 * reward cells from EACommonRewardPopupData before the base popup setup runs. OnDestroy stops the
 * jingle and starts the dungeon music again when music is enabled.
 */
using UnityEngine;

public class EACommonRewardPopup : PopupUI {
    public UIGrid m_grid;
    public DungeonRewardCell[] m_cells;
    public GameObject m_emptyObject;
    public Spine.Unity.SkeletonAnimation m_effectSpine;

    void Awake() {
        // Cleared so the back action cannot close this popup.
        ValidBackState = false;            
    }

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null) {
        
        EACommonRewardPopupData data = popupData as EACommonRewardPopupData;

        SoundManager.instance.StopBgm();
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "result_win", true);

        if(data) {
            // Only as many rewards as there are cells are shown; with 5 cells and 7 rewards, the
            // last 2 are never displayed.
            for(int i =0; i < Mathf.Min(m_cells.Length, data.rewards.Count); i++) {
                m_cells[i].Show(data.rewards[i]);
            }
            if(m_grid) {
                m_grid.Reposition();
            }

            if (data.rewards.Count <= 0 && m_emptyObject) {
                m_emptyObject.SetActive( true);
            }
            bool isReward = data.rewards.Count > 0;
            if(m_effectSpine) {
                MeshRenderer renderer = m_effectSpine.GetComponent<MeshRenderer>();
                if(renderer) {
                    // Places the spine effect above the popups already stacked; with two popups
                    // open it gets defaultDrawOrder + 21.
                    renderer.sortingOrder = defaultDrawOrder + 10*popupStack.Count + 1;
                }
            }
            
            if (data.isAutoRetry) { 
                // Calls OnClickOK after 0.5 seconds, so an auto-retry run goes on without a tap.
                Invoke("OnClickOK", 0.5f);
            }
        }
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);


    }

    protected override void OnDestroy() {
        base.OnDestroy();
        SoundManager.instance.StopBgm();
        SoundManager.instance.StopSound(SoundManager.SoundType.effect, "result_win");
        if (PlayerPrefsManager.IsOnMusic()) {
            SoundManager.instance.PlayBgm(SoundManager.SoundType.bgm, "bgm_dungeon", 1.0f);
        }
    }

    public override void ExtraHideUI() {

        // The cancel action is stored as the callback before hiding, so this route uses cancel
        // rather than OK.
        m_callBack = m_cancelAction;
        _hideUI();
    }
}
