/*
 * Weekly raid screen. On open it picks today's boss by the day of the week, fills the titles, boss
 * info, backgrounds and ticket count, and switches to the boss BGM. Start spends a ticket and
 * calls Ready, which plays the ready-go animation; its end event starts RaidManager and restores
 * the saved speed. The speed button changes the global Time.timeScale and saves it in PlayerPrefs.
 * OnDestroy puts the lobby music back and resets the scale to 1. Closing always goes through a
 * scene transition before the popup is actually hidden.
 */
using System;
using UnityEngine;

public class EARaidPopupData : PopupData
{
    public EARaidBossData bossData;

    public EARaidPopupData(EARaidBossData bossData)
    {
        this.bossData = bossData;
    }
}

public class EARaidPopup : PopupUI
{
    /// <summary>
    /// PlayerPrefs key holding the chosen raid speed as a float.
    /// </summary>
    private const string RAID_SPEED_KEY = "EA_RaidSpeedKey";

    public UIPanel m_touchEnabledPanel;
    public UIPanel m_menuPanel;
    public GameObject m_notIngameInfoObject;
    public EAAnimalInfoUI m_bossInfoUI;
    public RaidManager m_raidManager;
    public Spine.Unity.SkeletonAnimation m_readyGoSpine;
    public UILabel m_titleWeekLabel;
    public UILabel m_titleRaidNameLabel;
    public UILabel m_bossNameLabel;
    public UILabel m_ticketLabel;
    public UILabel m_speedLabel;
    public UIButton m_startButton;
    public UITexture m_bg1;
    public UITexture m_bg2;
    public dhTweenPosition m_speedTweenPosition;
    public dhTweenPosition m_hpTweenPosition;

    private Vector3 touchedPos = Vector3.zero;

    //슈퍼보스 티켓 부족 연출
    public TweenAlpha m_lackTicketTweenAlpha;
    public UISprite m_lackTicketSprite;

    private void _updateSpeedLabel(int speed)
    {
        if(m_speedLabel)
        {
            m_speedLabel.text = string.Format("x{0}", speed);
        }
    }

    public void onClickSpeedButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        // Cycles the speed 1, 2, 3, 1: from 3, (3 + 1) % 4 is 0, and Mathf.Max lifts it back to 1.
        Time.timeScale = Mathf.Max(1, (Time.timeScale + 1) % 4);
        PlayerPrefs.SetFloat(RAID_SPEED_KEY, Time.timeScale);

        _updateSpeedLabel((int)Time.timeScale);
    }

    public override void SetPopupInfo (PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        EARaidPopupData data = popupData is EARaidPopupData ? (EARaidPopupData)popupData : null;

        EATopMenu.Instance.SetDefaultDepth();

        // Only the label shows the saved speed here; the time scale itself is applied when the
        // ready animation ends.
        _updateSpeedLabel((int)PlayerPrefs.GetFloat(RAID_SPEED_KEY, 1));

        SoundManager.instance.StopBgm();
        if (PlayerPrefsManager.IsOnMusic())
        {
            SoundManager.instance.PlayBgm(SoundManager.SoundType.bgm, "boss_ready_bgm");
        }

        // DayOfWeek.ToString gives the English enum name (for example "Monday") regardless of
        // culture. If the table has no boss for it, every boss-specific field keeps its previous
        // content.
        EARaidBossData bossData = EARaidBossTable.GetData(DateTime.Now.DayOfWeek.ToString());
        if (null != bossData)
        {
            if(m_titleWeekLabel)
            {
                // This key comes from the current culture's full day name, unlike the boss lookup
                // above.
                m_titleWeekLabel.text = LangPack.Get(DateTime.Now.ToString("dddd"));
            }

            if(m_titleRaidNameLabel)
            {
                m_titleRaidNameLabel.text = bossData.name;
            }

            if (m_bossNameLabel)
            {
                m_bossNameLabel.text = bossData.name;
            }

            if(m_bossInfoUI)
            {
                m_bossInfoUI.Show(bossData);
            }

            if (m_raidManager)
            {
                m_raidManager.Show(bossData);
            }

            if(m_bg1)
            {
                // Both background layers are loaded from the texture bundle by the boss's
                // BGNumber, for example boss_bg_2_back and boss_bg_2_front.
                m_bg1.mainTexture = ResourcesManager.LoadAsset<Texture2D>(AssetManager.AssetBundleType.Texture, string.Format("UITexture/boss_bg_{0}_back", bossData.BGNumber));
            }

            if(m_bg2)
            {
                m_bg2.mainTexture = ResourcesManager.LoadAsset<Texture2D>(AssetManager.AssetBundleType.Texture, string.Format("UITexture/boss_bg_{0}_front", bossData.BGNumber));
            }
        }

        Refresh();

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public override void Refresh()
    {
        if(m_ticketLabel)
        {
            // The count is tinted green with NGUI color markup and shown against a fixed 3.
            m_ticketLabel.text = string.Format("[16d656ff]{0}[-] / 3", WeekRaidTicketManager.Instance.WeekRaidTicket);
        }

        base.Refresh();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        SoundManager.instance.StopBgm();
        if (PlayerPrefsManager.IsOnMusic())
        {
            SoundManager.instance.PlayBgm(SoundManager.SoundType.bgm, "bgm_main");
        }
        EALobbyUI.Instance.Refresh();

        // The speed button changes the global time scale, so it has to be reset here or the lobby
        // would keep running at the raid speed.
        Time.timeScale = 1;
    }

    public void ShowNotIngameMenu()
    {
        if(m_notIngameInfoObject)
        {
            m_notIngameInfoObject.SetActive(true);
        }

        if(m_speedTweenPosition)
        {
            m_speedTweenPosition.Stop();
            m_speedTweenPosition.Reverse();
        }

        if(m_hpTweenPosition)
        {
            m_hpTweenPosition.Stop();
            m_hpTweenPosition.Reverse();
        }
    }

    public void Ready()
    {
        // Leaving by back is disabled from the ready animation onward.
        ValidBackState = false;

        if (m_notIngameInfoObject)
        {
            m_notIngameInfoObject.SetActive(false);
        }

        if(m_speedTweenPosition)
        {
            m_speedTweenPosition.Stop();
            m_speedTweenPosition.Reverse();
        }

        if (m_hpTweenPosition)
        {
            m_hpTweenPosition.Stop();
            m_hpTweenPosition.Reverse();
        }

        if (m_readyGoSpine)
        {
            m_readyGoSpine.gameObject.SetActive(true);
            m_readyGoSpine.Initialize(true);
            m_readyGoSpine.state.SetAnimation(0, "animation", false);
            // The end handler starts the fight, counts the weekly raid achievement, and only then
            // applies the saved speed, so the intro always plays at normal speed.
            m_readyGoSpine.state.End += delegate(Spine.AnimationState state, int trackIndex) {
                if (m_raidManager)
                {
                    m_raidManager.GameStart();
                }
                EAUser.Instance.addAchievementValue(EAAchievementData.AchievementType.WeeklyRaid);

                Time.timeScale = (int)PlayerPrefs.GetFloat(RAID_SPEED_KEY, 1);
                _updateSpeedLabel((int)Time.timeScale);
            };

            // Spine events in the ready-go animation name the sound effect to play.
            m_readyGoSpine.state.Event += delegate(Spine.AnimationState state, int trackIndex, Spine.Event e) {
                SoundManager.instance.PlaySound(SoundManager.SoundType.effect, e.String);
            };
        }
    }
    
    public override void HideUI()
    {
        // Any hide request is routed through the back flow, so the scene transition always plays
        // before _hideUI.
        onClickBack();
    }

    public void onTouchPress()
    {
        // Taps only count as attacks while RaidManager is in Play; the tap position is converted
        // through the UI camera to place the touch effect.
        if(m_raidManager && RaidManager.Status.Play == m_raidManager.status)
        {
            touchedPos = UI_Singleton<UIManager>.Instance.uiCamera.ScreenToWorldPoint(Input.mousePosition);
            UI_Singleton<TouchEffectManager>.Instance.Show(touchedPos);
            m_raidManager.TouchAttack();
        }
    }

    public void onClickStart()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        // Without a raid deck the player is sent to team formation instead of spending a ticket.
        if (EAUser.Instance.IsWeekRaidDeckAnimal())
        {
            // The callback shows the lack-of-ticket effect. Ready and Refresh run only when
            // useWeekRaidTicket returns true, and Refresh updates the ticket count.
            if (WeekRaidTicketManager.Instance.useWeekRaidTicket(
                () =>
                {
					if(m_lackTicketSprite)
					{
						m_lackTicketSprite.cachedGameObject.SetActive(true);
						m_lackTicketSprite.alpha = 1;
					}

					if(m_lackTicketTweenAlpha)
					{
						m_lackTicketTweenAlpha.ResetToBeginning();
						m_lackTicketTweenAlpha.PlayForward();
					}
                }))
            {
                Ready();
                Refresh();
            }
        }
        else
        {
            onClickTeamFormationButton();
        }
    }

    public void onClickBack()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        if(EALobbyUI.Instance.m_sceneTransform)
        {
            EALobbyUI.Instance.m_sceneTransform.Show(
                EADungeonRewardPopup.Type.Boss,
                delegate(){
                    _hideUI();
                });
        }
    }

    public void onClickAttributeButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        PopupUI.ShowPopup(PopupType.AttributePopup);
    }

    public void onClickRewardInfoButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        PopupUI.ShowPopup(PopupType.EARaidRewardInfoPopup);
    }

    public void onClickTeamFormationButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        EAAnimalInventoryPopupData data = new EAAnimalInventoryPopupData(EAAnimalInventoryPopupData.ViewMode.Team);
        EAAnimalInventoryPopup popup = PopupUI.ShowPopup(PopupType.EAAnimalInventoryPopup, data) as EAAnimalInventoryPopup;
        if (popup)
        {
            // When team formation closes, RaidManager reloads the deck and the top menu depth is
            // reset.
            popup.OnDestoryCallback = delegate()
            {
                if (m_raidManager)
                {
                    m_raidManager.Refresh();
                }
                EATopMenu.Instance.SetDefaultDepth();
            };
        }
    }

    public void onClickTicketInfoButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");
    }

    public void onClickBuyTicketButton()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main");

        PopupUI pop = PopupUI.ShowPopup(PopupType.EAShopPopup);
        // When the shop closes the ticket label is refreshed to pick up purchased tickets.
        pop.onDestroyCallback = delegate ()
        {
            Refresh();
        };
    }
}
