/*
 * Rolls three rewards when the popup opens, reveals one card per touch with a spine animation, and
 * grants the rewards on the first touch. In Normal mode the first card is gold and the others are
 * weighted picks from the gift box table. In FruitItem mode each card is a newly built fruit item.
 * In Normal mode the grant also needs a reachable network, a valid server time and an expired
 * cooldown. A rewarded ad can grant the same set a second time.
 */
using UnityEngine;

public class EAGiftBoxReward : Nullable
{
	public GiftCard.GiftRewardType giftRewardType {get; protected set;}
	public int itemID {get; protected set;}
	public int value {get;protected set;}
	public FruitItem fruitItem = null;

	public EAGiftBoxReward(GiftCard.GiftRewardType type, int itemID, int value, FruitItem fruitItem = null)
	{
		this.giftRewardType = type;
		this.itemID = itemID;
		this.value = value;
		this.fruitItem = fruitItem;
	}
}

public class EAGiftBoxPopupData : PopupData
{
	public enum GachaMode
	{
		Normal,
		FruitItem,
		None
	}

	public GachaMode	mode = GachaMode.None;

	public EAGiftBoxPopupData(GachaMode mode)
	{
		this.mode = mode;
	}
}

public class EAGiftBoxPopup : PopupUI
{
	public enum Status
	{
		Ready,
		Finish,
		None
	}

	public enum TouchStatus
	{
		Animation,
		End,
		None
	}

	/// <summary>
	/// Number of rewards rolled per opening; the card reveal counts against m_giftCards.Length.
	/// </summary>
	private const int GIFT_BOX_CARD_COUNT = 3;

	public GiftCard[]			m_giftCards;
	public Spine.Unity.SkeletonAnimation			m_cardSpine;
	public GameObject			m_menuObject;
	public GameObject			m_descObject;
	public GameObject			m_adButtonObject;
	public UIGrid				m_grid;

	private int depth = 0;
	private EAGiftBoxPopupData	m_popupData = null;

	private int					m_selectCardIndex	= 0;
	private Status				m_status			= Status.None;
	private System.Collections.Generic.List<EAGiftBoxReward>	m_giftRewards	= new System.Collections.Generic.List<EAGiftBoxReward>();

	/// <summary>
	/// Cumulative weights that choose which min/max value range of a gift box entry to roll; they
	/// sum to 1.
	/// </summary>
	private float[] m_subRates	= new float[]{ 0.7f, 0.25f, 0.04f, 0.01f };
	/// <summary>
	/// Cumulative weights for fruit item grades 1 to 5, each index plus one; they sum to 1.
	/// </summary>
	private float[] m_fruitItemGradeRates = new float[]{ 0.74f, 0.2f, 0.05f, 0.0099f, 0.0001f };

	public EAGiftBoxPopup()
	{

	}

	public override void SetPopupInfo (PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
	{
		EAGiftBoxPopupData data = popupData as EAGiftBoxPopupData;
		m_popupData = data;

		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "gift_card_start", false);
		// Draw order shared by the card spine and every revealed card.
		depth = defaultDrawOrder + 10*popupStack.Count +1;

		if( m_cardSpine )
		{
			MeshRenderer mesh = m_cardSpine.GetComponent<MeshRenderer>();
			if( mesh != null )
			{
				mesh.sortingOrder = depth;
			}
		}

		m_giftRewards.Clear();
		if( data != null )
		{
			if( data.mode == EAGiftBoxPopupData.GachaMode.Normal )
			{
				for( int i = 0; i < GIFT_BOX_CARD_COUNT; i++ )
				{
					if( i == 0 )
					{
						// The first card always comes from gift box table row 1 and is always
						// gold.
						var giftBoxData = EAGiftBoxTable.GetData( 1 );
						if( giftBoxData != null )
						{
							int index = getSubRateRandomIndex();

							// Random.Range with ints excludes its upper bound, so the +1 makes the
							// max inclusive. For example, min 100 and max 200 yield 100 to 200.
							int value = UnityEngine.Random.Range(giftBoxData.minValues[index], giftBoxData.maxValues[index] + 1);

							m_giftRewards.Add(new EAGiftBoxReward(GiftCard.GiftRewardType.Gold, 0, value));
						}
					}
					else
					{
						var giftBoxData = getRandomGiftBoxData();
						
						if( giftBoxData != null )
						{
							int index = getSubRateRandomIndex();
							int value = 0;

							if (giftBoxData.minValues[index] == giftBoxData.maxValues[index])
							{
								value = giftBoxData.minValues[index];
							}
							else
							{
								value = UnityEngine.Random.Range(giftBoxData.minValues[index], giftBoxData.maxValues[index] + 1);
							}
								
							int itemID = giftBoxData.itemID;

							// For an animal reward the rolled value is passed to GetRandomAnimal;
							// the reward then becomes that animal's id with a count of 1.
							if( giftBoxData.giftRewardType == GiftCard.GiftRewardType.Animal )
							{
								var animalData = EAAnimalTable.GetRandomAnimal(value);
								if( animalData != null )
								{
									itemID	= animalData.id;
									value	= 1;
								}
							}

							m_giftRewards.Add(new EAGiftBoxReward(giftBoxData.giftRewardType, itemID, value));
						}
					}
				}
			}
			else if( data.mode == EAGiftBoxPopupData.GachaMode.FruitItem )
			{
				for( int i = 0; i < GIFT_BOX_CARD_COUNT; i++ )
				{
					// Weighted pick by DropRate: a random point in [0, totalDropRate) falls into
					// one entry's slice of the running sum. Each pick consumes a new fruit item
					// key from the manager right away, before the reward is granted.
					float random = UnityEngine.Random.Range(0f, EAFruitItemTable.totalDropRate);
					float sum = 0;
					for( int j = 0; j < EAFruitItemTable.Datas.Count; j++ )
					{
						sum += EAFruitItemTable.Datas[j].DropRate;
						if( sum > random )
						{
							FruitItem fruitItem = new FruitItem(EAFruitItemTable.Datas[j], EAFruitItemManager.Instance.UseFruitItemKey(), RandomFruitItemGrade());
							m_giftRewards.Add(new EAGiftBoxReward(GiftCard.GiftRewardType.FruitItem, 1, 1, fruitItem));
							break;
						}
					}
				}
			}
		}

		base.SetPopupInfo (popupType, popupData, okAction, cancelAction, param);
	}

	/// <summary>
	/// Walks the running total of rates until it passes a random value in [0, 1]. Returns null when
	/// the rates add up to no more than that value, and the caller then skips that card.
	/// </summary>
	private EAGiftBoxData getRandomGiftBoxData()
	{
		float n = UnityEngine.Random.Range(0f, 1f);
		System.Collections.Generic.List<EAGiftBoxData> datas = EAGiftBoxTable.GetRandomData();
		float total = 0f;
		for( int i = 0; i < datas.Count; i++ )
		{
			total += datas[i].rate;
			if( total > n )
			{
				return datas[i];
			}
		}
		
		return null;
	}

	/// <summary>
	/// Example: n = 0.8 gives running totals 0.7 and then 0.95, so index 1 is returned. Falls back
	/// to 0 if no total exceeds n.
	/// </summary>
	private int getSubRateRandomIndex()
	{
		float n = UnityEngine.Random.Range(0f, 1f);
		float total = 0f;
		for( int i = 0; i < m_subRates.Length; i++ )
		{
			total += m_subRates[i];
			if( total > n )
			{
				return i;
			}
		}

		return 0;
	}

	/// <summary>
	/// Example: n = 0.96 gives totals 0.74, 0.94 and 0.99, so grade 3 is returned. Returns 0 if the
	/// totals never pass n.
	/// </summary>
	private int RandomFruitItemGrade()
	{
		float n = UnityEngine.Random.Range(0f, 1f);
		float total = 0f;
		for( int i = 0; i < m_fruitItemGradeRates.Length; i++ )
		{
			total += m_fruitItemGradeRates[i];
			if( total > n )
			{
				return i + 1;
			}
		}
		
		return 0;
	}

	private void showGiftCard()
	{
		if( m_giftCards.Length > m_selectCardIndex )
		{
			SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "card_get", false);
			// The card's completion callback finishes the popup once, after the last card is
			// shown. The index check passes only after the final increment below, and the status
			// guard keeps it from running twice. The ad button appears only in Normal mode.
			m_giftCards[m_selectCardIndex].Show(m_giftRewards[m_selectCardIndex], depth, ()=>{
				if( m_giftCards.Length <= m_selectCardIndex && m_status != Status.Finish )
				{
					m_status = Status.Finish;
					SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "voice_cheer", false);
					if( m_adButtonObject )	{ m_adButtonObject.SetActive(m_popupData.mode != EAGiftBoxPopupData.GachaMode.FruitItem); }
					if( m_grid )		{ m_grid.Reposition(); }
					if( m_menuObject )	{ m_menuObject.SetActive(true); }
					if( m_descObject )	{ m_descObject.SetActive(false); }

					m_cardSpine.Initialize(true);
					m_cardSpine.state.SetAnimation(0, "result", true);
				}
			});
			m_selectCardIndex++;
		}
	}

	public void onTouchScreen()
	{
		if( m_giftCards.Length > m_selectCardIndex )
		{
			SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "card_pick", false);

			// Each touch restarts the touch animation, and its End handler switches back to the
			// ready loop and reveals the next card.
			if( m_cardSpine )
			{
				m_cardSpine.Initialize(true);
				m_cardSpine.state.SetAnimation(0, "touch", false);
				m_cardSpine.state.End += (state, trackIndex)=>{
					touchStatus = TouchStatus.End;
					m_cardSpine.Initialize(true);
					m_cardSpine.state.SetAnimation(0, "ready", true);
					showGiftCard();
				};
			}

			// On the first touch the reveal waits for the animation end. A touch while the
			// animation is still running reveals the next card at once.
			if( touchStatus == TouchStatus.None || touchStatus == TouchStatus.End )
			{
				touchStatus = TouchStatus.Animation;
			}
			else
			{
				showGiftCard();
			}
		}

		// The index is still 0 only on the first touch, because that touch defers its reveal; so
		// rewards are granted once per opening here.
		if( m_selectCardIndex == 0 && m_popupData != null )
		{
			if( m_popupData.mode == EAGiftBoxPopupData.GachaMode.Normal )
			{
				if(Application.internetReachability == NetworkReachability.NotReachable)
				{
					HideUI();
					CommonAlertPopupData popupData = new CommonAlertPopupData("Server Error");
					PopupUI.ShowPopup(PopupType.CommonAlertPopup, popupData);
					return;
				}

				var time = EAWWW.instance.GetServerTime();

				if( time != System.DateTime.MinValue )
				{
					var timeSpan = time - EAUser.Instance.GiftBoxLastTime;
					// Grants only when no gift box was ever opened or the cooldown in seconds has
					// elapsed. The open time is then saved and the gift box UI refreshed, so
					// reopening early shows cards without granting anything.
					if( (EAUser.Instance.GiftBoxLastTime == System.DateTime.MinValue || EAGiftBoxUI.DEFAULT_LIMIT_GIFT_BOX_SECOND < timeSpan.TotalSeconds ) )
					{
						getReward();
						EAUser.Instance.SaveGiftBoxLastTime();
						UI_Singleton<EAGiftBoxUI>.Instance.Refresh();
					}
				}
				else
				{
					// A MinValue server time is treated as a failed fetch, so the popup closes
					// with an error alert, just as when offline.
					HideUI();
					CommonAlertPopupData popupData = new CommonAlertPopupData("Server Error");
					PopupUI.ShowPopup(PopupType.CommonAlertPopup, popupData);
					return;
				}
			}
			else if( m_popupData.mode == EAGiftBoxPopupData.GachaMode.FruitItem )
			{
				getReward();
			}
		}
	}

	/// <summary>
	/// Applies each rolled reward by its type; the ad handler calls this a second time to grant the
	/// same set again.
	/// </summary>
	private void getReward()
	{
		for( int i = 0; i < m_giftRewards.Count; i++ )
		{
			var gift = m_giftRewards[i];

			if( gift.giftRewardType == GiftCard.GiftRewardType.Gold )
			{
				EAUser.Instance.AddGold(gift.value);
			}
			else if( gift.giftRewardType == GiftCard.GiftRewardType.Item )
			{
				EAUser.Instance.AddItem(gift.itemID, gift.value);
			}
			else if( gift.giftRewardType == GiftCard.GiftRewardType.Animal )
			{
				EAUser.Instance.AddAnimal(new EAAnimal(EAAnimalTable.GetData(gift.itemID), EAUser.Instance.UseAnimalKey()), true);
			}
			else if( gift.giftRewardType == GiftCard.GiftRewardType.FruitItem )
			{
				EAFruitItemManager.Instance.AddFruitItem(gift.fruitItem, true);
			}
			else if( gift.giftRewardType == GiftCard.GiftRewardType.GodStone )
			{
				EAUser.Instance.AddGodStone(gift.value);
			}
		}
	}

	public void onClickGetReward()
	{
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_buy", false);

		HideUI();
	}

	public void onClickAd()
	{
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_main", false);
		// Only a successful ad grants the double reward. The ad button is hidden and every card
		// shows its doubled state.
		EAAdvertisements.instance.ShowAd(true, (bool adSuccess)=>{ 
			if( adSuccess ) 
			{
				if( m_adButtonObject )
				{
					m_adButtonObject.SetActive(false);
				}
				getReward();
				for( int i = 0; i < m_giftCards.Length; i++ )
				{
					m_giftCards[i].ShowDoubleReward();
				}
				Toast.Analytics.GameAnalytics.traceEvent("Advertisement", "Advertisement_View", "FreeGiftBoxAD", string.Empty, 1d, 0);
			} 
		}, "rewardedVideo");
	}

	/// <summary>
	/// Tracks the card touch animation: None or End means the next touch must wait for the
	/// animation, while Animation lets a touch reveal a card right away.
	/// </summary>
	TouchStatus touchStatus = TouchStatus.None;
}
