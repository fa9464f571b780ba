/*
 * Tracks the player's rank score, wins, losses and win streak in one shared instance, and works
 * out the current tier from the score through EATierTable. Win and Lose change the score, grant a
 * tier's promotion reward the first time that tier is reached, and then Save. onReward also queues
 * the tier for ShowNewTierRewardPopup. Load must run before battles: it resets every counter and
 * restores them from two PlayerPrefs JSON entries, one for claimed rewards and one for score and
 * counters.
 */
using UnityEngine;
using System.Collections.Generic;

public class EARankManager : Nullable
{
    const int DEFAULT_APPEND_SCORE = 20;
    const int MAX_APPEND_SCORE = 30;
    const int TIER_INTERVAL_DOWN_SCORE = 9;

    static EARankManager _instance = null;
    /// <summary>
    /// Created on first access; every caller shares this instance and its counters.
    /// </summary>
    public static EARankManager Instance
    {
        get
        {
            if( _instance == null )
            {
                _instance = new EARankManager();
            }
            return _instance;
        }
    }

    public int score
    {
        get
        {
            return _score;
        }
    }
    public int win
    {
        get;
        protected set;
    }
    public int lose
    {
        get;
        protected set;
    }
    public int consecutive
    {
        get;
        protected set;
    }

    /// <summary>
    /// Before any game is played this is always the entry with id 1. After that it is the entry
    /// whose Min–Max range holds the score.
    /// </summary>
    public EATierData Tier
    {
        get
        {
            return ( win == 0 && lose == 0 ) ? EATierTable.GetData( 1 ) : EATierTable.GetDataWithScore( score );
        }
    }


    int _score;
    EATierData m_newTierData;
    /// <summary>
    /// Score change from the last battle: positive after Win, always -20 after Lose.
    /// </summary>
    public int LatelyUpdateScore;
    
    /// <summary>
    /// Maps a tier id to whether its promotion reward was claimed; saved under EA_RANK_KEY.
    /// </summary>
    Dictionary<int, bool> m_rewardDict = new Dictionary<int, bool>();

    /// <summary>
    /// 보상 수령 완료한 보상인지 확인합니다
    /// </summary>
    /// <returns><c>true</c>, if reward was ised, <c>false</c> otherwise.</returns>
    /// <param name="tierID">Tier to check</param>
    public bool isReward( int tierID )
    {
        if( m_rewardDict.ContainsKey( tierID ) )
        {
            return m_rewardDict[ tierID ];
        }
        return false;
    }

    /// <summary>
    /// 승급 보상을 수령합니다
    /// </summary>
    /// <param name="tierData">Tier data.</param>
    public void onReward( EATierData tierData )
    {
        // Marks the tier claimed and keeps it as the pending popup tier, replacing any tier not
        // yet shown. It then grants the gold and, when RewardItemID is not 0, the item.
        if( m_rewardDict.ContainsKey( tierData.id ) )
        {
            m_rewardDict[ tierData.id ] = true;
        }
        else
        {
            m_rewardDict.Add( tierData.id, true );
        }

        m_newTierData = tierData;

        EAUser.Instance.AddGold( tierData.RewardGold );
        if( 0 != tierData.RewardItemID )
        {
            EAUser.Instance.AddItem( tierData.RewardItemID, tierData.RewardItemValue);
        }
    }

    /// <summary>
    /// 새로운 계급 보상 팝업을 출력합니다
    /// </summary>
    public void ShowNewTierRewardPopup()
    {
        // The pending tier is cleared after one popup, so repeated calls show it only once until
        // onReward runs again.
        if( true == m_newTierData )
        {
            EATierRewardPopupData data = new EATierRewardPopupData( m_newTierData );
            PopupUI.ShowPopup( PopupType.EATierRewardPopup, data );

            m_newTierData = null;
        }
    }


    public void Win( EATierData enemyTierData  )
    {
        // 전투 승리 업적 갱신
        EAUser.Instance.addAchievementValue( EAAchievementData.AchievementType.VsWin, 1 );


        EATierData NowTierData = this.Tier;   // 승리 계산 전의 티어 데이터

        int dy = ( Tier.id - enemyTierData.id );            // 계급차이 (계급이 많이 높으면 threshold가 낮아짐)
        int threshold = DEFAULT_APPEND_SCORE;   // Default Threshold
        if( 0 < dy )
        {
            // Each tier above the enemy removes 9 points, floored at 0: dy 1 gives 11, dy 2 gives
            // 2, dy 3 or more gives 0. An enemy of equal or higher id keeps the full 20.
            threshold = Mathf.Max( 0, DEFAULT_APPEND_SCORE - ( TIER_INTERVAL_DOWN_SCORE * dy ) );
        }

        // 게임에 따른 점수 계산
        LatelyUpdateScore = Mathf.Min( MAX_APPEND_SCORE, threshold + consecutive );

        // 점수 추가
        _score = score + LatelyUpdateScore;
        // The streak bonus added above is the count before this win, so a first win after a loss
        // adds nothing. For example, threshold 20 with 4 prior wins gives 24, and with 15 prior
        // wins it hits the cap of 30.
        win++;

        // 연속
        consecutive++;

        // 계급 보상
        EATierData NewTierData = this.Tier;       // 승리 계산 후의 티어 데이터

        // 계급이 증가하고 보상이 수행되지 않았으면
        if( NowTierData != NewTierData && false == isReward( NewTierData.id ) )
        {
            // Pays out only when the tier changed to one never rewarded, so dropping out of a tier
            // and climbing back pays nothing the second time.
            onReward( NewTierData );
        }

        Save();
    }
    public void Lose()
    {
        // 전투 패배 업적 갱신
        EAUser.Instance.addAchievementValue( EAAchievementData.AchievementType.VsLose, 1 );

        // Read before lose is incremented, so on a first-ever game this is the entry with id 1.
        EATierData OldTierData = Tier;

        lose++;

        // 연속
        consecutive = 0;

        LatelyUpdateScore = -DEFAULT_APPEND_SCORE;
        // Drops 20 but stops at 0, e.g. a score of 12 becomes 0.
        _score = Mathf.Max( 0, score + LatelyUpdateScore );

        // 1티어는 점수가 계속 늘어나지 않음
        if( OldTierData.id == 1 && false == isReward( Tier.id ) )
        {
            // When the player was on id 1, the tier the new score falls in is rewarded once, even
            // after a loss.
            onReward( Tier );
        }

        Save();
    }
    

    public void Load()
    {
        _score = 0;
        win = 0;
        lose = 0;
        consecutive = 0;

        m_rewardDict.Clear();

        // Each stored reward entry is a JSON object with Tier and Value; Dictionary.Add throws if
        // one tier appears twice.
        string listString = PlayerPrefs.GetString( EAUser.EA_RANK_KEY, string.Empty );

        if( 0 < listString.Length )
        {
            var root = MiniJSON.Json.Deserialize( listString ) as List<object>;
            foreach( Dictionary<string, object> item in root )
            {
                // MiniJSON returns integers as long, hence the double cast.
                var tier = (int)(long)item[ "Tier" ];
                var value = (bool)item[ "Value" ];
                
                m_rewardDict.Add( tier, value );
            }
        }

        // Load updated data
        string listString2 = PlayerPrefs.GetString( EAUser.EA_RANK2_KEY, string.Empty );
        
        if( 0 < listString2.Length )
        {
            Dictionary<string, object> dict = MiniJSON.Json.Deserialize( listString2 ) as Dictionary<string, object>;

            // With no stored entry the counters stay at 0, so Tier reports the entry with id 1.
            _score = (int)(long)dict[ "Score" ];
            win = (int)(long)dict[ "Win" ];
            lose = (int)(long)dict[ "Lose" ];
            consecutive = (int)(long)dict[ "Consecutive" ];
        }

    }

    /// <summary>
    /// Writes both entries in the layout Load reads back; Win and Lose call it every time.
    /// </summary>
    public void Save()
    {
        // Save received rewards
        List<Dictionary<string, object>> pList = new List<Dictionary<string, object>>();

        foreach( var item in m_rewardDict )
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add( "Tier", item.Key );
            dict.Add( "Value", item.Value );
            pList.Add (dict);
        }
        string listString = MiniJSON.Json.Serialize( pList );
        PlayerPrefs.SetString( EAUser.EA_RANK_KEY, listString );

        // Save score data
        Dictionary<string, object> dict2 = new Dictionary<string, object>();

        dict2.Add( "Score", score );
        dict2.Add( "Win", win );
        dict2.Add( "Lose", lose );
        dict2.Add( "Consecutive", consecutive );
        
        string listString2 = MiniJSON.Json.Serialize( dict2 );
        PlayerPrefs.SetString( EAUser.EA_RANK2_KEY, listString2 );
    }
}
