/*
 * Raid result popup. On open it stops the BGM, plays the win sound, sets the boss HP bar from the
 * finished RaidBoss, and fills reward cells from the list EAUser.onRewardRaidBoss returns for that
 * boss. Back is disabled from Awake on. OnDestroy stops the win sound and resumes the main BGM
 * when music is on. ExtraHideUI makes the cancel action the close callback before hiding.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
public class EARaidRewardPopupData : PopupData
{
    public RaidBoss raidBoss;

    public EARaidRewardPopupData(RaidBoss boss)
    {
        raidBoss = boss;
    }
}

public class EARaidRewardPopup : PopupUI
{
    public Spine.Unity.SkeletonAnimation m_effectSpine;
    public DoubleProgressBar m_bossProgressBar;
    public UILabel m_ticketLabel;
    public UIButton m_retryButton;

    public RaidRewardObjectCell[] m_cells;
    public UIGrid m_grid;

    private void Awake()
    {
        ValidBackState = false;
    }

    public override void SetPopupInfo (PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        SoundManager.instance.StopBgm();
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "result_win", true);

        EARaidRewardPopupData data = popupData is EARaidRewardPopupData ? (EARaidRewardPopupData)popupData : null;

        if (null != data)
        {
            // The bar gets currentHP divided by the boss data's HP; both operands come from the
            // RaidBoss passed in the data.
            if (m_bossProgressBar && data.raidBoss)
            {
                m_bossProgressBar.SetValue(data.raidBoss.currentHP / data.raidBoss.Data.HP);
            }

            if (null != m_cells)
            {
                // The reward list comes from EAUser for this boss each time the popup is set up.
                List<RaidRewardData> rewards = EAUser.Instance.onRewardRaidBoss(data.raidBoss);

                for (int i = 0; i < rewards.Count; ++i)
                {
                    // Rewards beyond the cell count are not shown, and cells past the reward count
                    // are left as they were.
                    if (i < m_cells.Length && null != m_cells[i])
                    {
                        m_cells[i].Show(rewards[i]);
                    }
                }
            }
            if (m_grid)
            {
                m_grid.Reposition();
            }
        }

        if (m_effectSpine)
        {
            MeshRenderer mr = m_effectSpine.GetComponent<MeshRenderer>();
            if (mr)
            {
                // Same depth rule as other effect popups: one above the slot for the current
                // stack, for example defaultDrawOrder + 11 with one popup stacked.
                mr.sortingOrder = defaultDrawOrder + (10 * PopupUI.popupStack.Count) + 1;
            }
        }

        Refresh();

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public override void Refresh()
    {
        if(m_ticketLabel)
        {
            m_ticketLabel.text = string.Format("[16d656ff]{0}[-] / 3", WeekRaidTicketManager.Instance.WeekRaidTicket);
        }

        base.Refresh();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        SoundManager.instance.StopBgm();
        SoundManager.instance.StopSound(SoundManager.SoundType.effect, "result_win");
        if (PlayerPrefsManager.IsOnMusic())
        {
            SoundManager.instance.PlayBgm(SoundManager.SoundType.bgm, "bgm_main");
        }
    }

    public void onClickTicketInfo()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");
    }

    public void onClickBuyTicket()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        PopupUI.ShowPopup(PopupType.EAShopPopup);
    }

    public override void ExtraHideUI ()
    {
        // Setting the cancel action as the callback before _hideUI means this close path uses the
        // cancel action.
        m_callBack = m_cancelAction;
        _hideUI();
    }
}
