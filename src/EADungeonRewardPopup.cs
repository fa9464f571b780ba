/*
 * Shows the result of a dungeon or VS run. Reward cells are filled from EADungeonRewardPopupData,
 * and a non-empty reward list counts as a win. That win flag picks the sound, button text and
 * Spine skin. VS results show the rank panel and use timed Invoke calls to roll the rank score
 * label and to start and stop a score sound; other result types get a shorter background and moved
 * buttons. SetPopupInfo records which background music to resume, and OnDestroy resumes it.
 */
using UnityEngine;
using System;

public class EADungeonRewardPopup : PopupUI
{
    public enum Type
    {
        Dungeon,
        VS,
        AnimalTower,
        Boss,
        Puzzle,
        None,
    }

    public UIGrid m_grid;
    public DungeonRewardCell[] m_cells;
    public GameObject m_emptyObject;
    public GameObject m_rankObject;
    public UILabel m_nextButtonLabel;
    public Spine.Unity.SkeletonAnimation m_effectSpine;

    public dhLabelRolling m_rankScoreLabelRolling;
    public UISprite m_bgSprite;
    public Transform m_buttons;
    
    private string m_bgmSound;
    private string m_playSound = string.Empty;

    private void Awake()
    {
        ValidBackState = false;
    }

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
    {
        EADungeonRewardPopupData data = popupData as EADungeonRewardPopupData;

        if( null != data )
        {
            // Only the first min(cells, rewards) entries are shown. With 4 cells and 6 rewards the
            // last two rewards get no cell; with 2 rewards, cells 3 and 4 are left as they were.
            for( int i = 0; i < Mathf.Min( m_cells.Length, data.rewards.Count ); i++ )
            {
                m_cells[i].Show( data.rewards[i] );
            }

            if( null != m_grid )
            {
                m_grid.Reposition();
            }
            if( 0 >= data.rewards.Count && null != m_emptyObject )
            {
                m_emptyObject.SetActive( true );
            }

            // A run counts as a win exactly when it produced at least one reward. This one flag
            // drives the sound, the button text and the Spine skin.
            bool isVictory = 0 < data.rewards.Count;

            m_playSound = isVictory ? "result_win" : "result_lose";
            SoundManager.instance.StopBgm();
            SoundManager.instance.PlaySound( SoundManager.SoundType.effect, m_playSound, true );
            if ( null != m_nextButtonLabel )
            {
                // Only Dungeon results offer the next floor on a win; every other type, a won VS
                // included, shows Retry. m_bgmSound is assigned only here, so OnDestroy resumes
                // whatever was picked.
                if ( data.type == EADungeonRewardPopup.Type.Dungeon)
                {
                    m_bgmSound = "bgm_dungeon";
                    m_nextButtonLabel.text = LangPack.Get( isVictory ? "NextFloor" : "Retry" );
                }
                else 
                {
                    m_bgmSound = "bgm_vs";
                    m_nextButtonLabel.text = LangPack.Get( "Retry" );
                }
            }
            if( null != m_effectSpine )
            {
                m_effectSpine.initialSkinName = isVictory ? "win" : "lose";
                m_effectSpine.Initialize(true);
                m_effectSpine.state.SetAnimation( 0, "animation", true );
                MeshRenderer meshRenderer = m_effectSpine.GetComponent<MeshRenderer>();
                if ( null != meshRenderer )
                {
                    // Each popup level takes a band of 10 sort orders. With defaultDrawOrder 100
                    // and two popups open, the effect draws at 121.
                    meshRenderer.sortingOrder = defaultDrawOrder + 10 * popupStack.Count + 1;
                }
            }
        }

        if ( null != data && data.type == EADungeonRewardPopup.Type.VS)
        {
            if (null != m_rankScoreLabelRolling)
            {
                // The label starts from the score minus LatelyUpdateScore (1200 − 50 = 1150), and
                // startScoreRolling moves it to the full score a second later. The method is named
                // by string, so renaming it stops the roll without any error.
                m_rankScoreLabelRolling.InitValue(0, EARankManager.Instance.score - EARankManager.Instance.LatelyUpdateScore);
                Invoke("startScoreRolling", 1.0f);
            }
        }
        else
        {
            if (null != m_bgSprite)
            {
                m_bgSprite.height = 371;
            }
            if (null != m_buttons)
            {
                m_buttons.localPosition = new Vector3(0, 102.9f, 0);
            }
        }

        if( null != m_rankObject )
        {
            m_rankObject.SetActive( null != data && EADungeonRewardPopup.Type.VS == data.type );
        }

		base.SetPopupInfo( popupType, popupData, okAction, cancelAction, param );
    }

    private void startScoreRolling()
    {
        m_rankScoreLabelRolling.MoveToTime(0, EARankManager.Instance.score);
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "score", true);
        Invoke("stopScoreSound", 1.0f);
    }

    private void stopScoreSound()
    {
        SoundManager.instance.StopSound(SoundManager.SoundType.effect, "score");
    }

    /// <summary>
    /// Stops the result and score sounds, then resumes the music picked in SetPopupInfo if music is
    /// switched on.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        SoundManager.instance.StopBgm();
        SoundManager.instance.StopSound(SoundManager.SoundType.effect, m_playSound);
        SoundManager.instance.StopSound(SoundManager.SoundType.effect, "score");

        if( PlayerPrefsManager.IsOnMusic() )
        {
            SoundManager.instance.PlayBgm( SoundManager.SoundType.bgm, m_bgmSound, 1 );
        }
    }

    public override void ExtraHideUI()
    {
        m_callBack = m_cancelAction;
        _hideUI();
    }
}
