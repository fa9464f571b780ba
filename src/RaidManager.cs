/*
 * Runs a timed raid battle between the player's weekly raid deck and one boss, plus the intro
 * animation, the HP bars and the result popup. Show builds one DuelAnimal and one death animation
 * per deck slot, spawns the boss, and slides the present animals in. GameStart switches status to
 * Play; Update then alternates animal and boss turns every STANDARD_ATTACK_TIME seconds. HitBoss
 * and CheckAnimalHps end the fight through GameOver, which opens the reward popup whose handler
 * calls Reset for a rematch. Slot i of the deck, m_duelAnimals and m_myDeathSpines always refer to
 * the same animal, and the skill code relies on this.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class RaidManager : MonoBehaviour
{
    /// <summary>
    /// Base render depth for the boss; DEFAULT_BOSS_DEPTH is one above it (151), and the boss death
    /// animation sits at 156.
    /// </summary>
    private const int DEFAULT_DEPTH = 150;
    /// <summary>
    /// Slot i's animal is drawn at 160 + i * 4 (160, 164, 168…), which leaves room for its death
    /// animation (+1) and skill effects (+3, +5) to stack above it without reaching the next slot.
    /// </summary>
    private const int DEFAULT_ANIMAL_DEPTH = 160;
    /// <summary>
    /// Seconds between turns; Update swaps between animal and boss turns each time this much time
    /// has built up.
    /// </summary>
    private const float STANDARD_ATTACK_TIME = 2f;
	/// <summary>
	/// Only Play lets Update run turns; SkillDelay pauses the turn timer while a long boss effect
	/// plays; None is the state before the first GameStart.
	/// </summary>
	public enum Status
	{
		Play,
		GameOver,
		SkillDelay,
        None,
	}
	public Status status = Status.None;

	/// <summary>
	/// Parent for the player's animals and their death animations; m_myAnimalPositions gives each
	/// slot's local resting position and needs at least one entry per deck slot.
	/// </summary>
	public Transform m_myDuleAnimalParent;
	/// <summary>
	/// Parent for the boss and its death animation.
	/// </summary>
	public Transform m_enemyDuleAnimalParent;
	public Vector3[] m_myAnimalPositions;


	public DoubleProgressBar m_bossHpProgressBar;
	public UIProgressBar m_animalProgressBar;

    public Transform m_animalSurpriseParent;

    public GameObject m_bossSpeechObject;
    public GameObject m_menuObject;

    public UILabel m_bossSpeechLabel;

    public EARaidPopup m_raidPopup;

    public RaidEffectManager m_raidEffectManager;




	/// <summary>
	/// One entry per deck slot, empty slots included (hidden), so indexes match
	/// EAUser.Instance.WeekRaidDeck.
	/// </summary>
	List<DuelAnimal> m_duelAnimals = new List<DuelAnimal>();
    /// <summary>
    /// Pool of reaction bubbles: one is created per present animal, and ShowAnimalSurprise reuses
    /// whichever one is idle.
    /// </summary>
    List<AnimalSurprise> m_animalSurprises = new List<AnimalSurprise>();
    /// <summary>
    /// Death animations in the same slot order as m_duelAnimals; the death callback from Refresh
    /// uses the matching index.
    /// </summary>
    List<AnimalDeathSpine> m_myDeathSpines = new List<AnimalDeathSpine>();
	AnimalDeathSpine m_bossDeathSpine;
    RaidBoss m_raidBoss;
    RaidBoss m_dummyRaidBoss;
	/// <summary>
	/// Sum of starting HP of present animals, computed in Refresh; CheckAnimalHps divides by it to
	/// fill the team HP bar.
	/// </summary>
	float m_totalAnimalHp;

    /// <summary>
    /// Set on the first animal arrival (or at once when the deck is empty) and never cleared here,
    /// so the boss speech and the delayed menu happen at most once per component.
    /// </summary>
    bool isShowBossSpeech = false;

    static public int DEFAULT_BOSS_DEPTH = DEFAULT_DEPTH + 1;


    /// <summary>
    /// Must run before Refresh, Reset or any turn, because those index m_duelAnimals and
    /// m_myDeathSpines, which only this method fills.
    /// </summary>
    public void Show(EARaidBossData raidBossData)
    {
        bool haveAnimal = false;
        for (int i = 0; i < EAUser.DEFAULT_WEEK_RAID_DECK_COUNT; i++)
        {
            EAAnimal animal = EAUser.Instance.WeekRaidDeck[i];

            // Every slot gets an object even when empty, which keeps slot indexes aligned across
            // all lists.
            DuelAnimal duelAnimal = NewDuelAnimalGameObject(m_myDuleAnimalParent);
            duelAnimal.cacheTransform.localScale = new Vector3(0.7f, 0.7f, 1f);
            this.m_duelAnimals.Add(duelAnimal);

            if (animal)
            {
                haveAnimal = true;

                Vector3 startPt = m_myAnimalPositions[i];
                // Present animals start 695 units to the left of their slot and walk in over 3
                // seconds at 1.5x animation speed; on arrival the speed drops back to 1.
                startPt.x -= 695f;

                duelAnimal.cacheTransform.localPosition = startPt;
                duelAnimal.ShowAnimal();
                duelAnimal.m_spine.timeScale = 1.5f;

                this.m_animalSurprises.Add(this.CreateAnimalSurprise());

                // The reaction bubble appears 50 units right of and 150 units above the slot, e.g.
                // slot (−200, 0) gives (−150, 150).
                Vector3 showAnimalSurprisePt = m_myAnimalPositions[i];
                showAnimalSurprisePt.x += 50f;
                showAnimalSurprisePt.y += 150f;
                duelAnimal.Move(m_myAnimalPositions[i], 3f, () =>
                    {
                        duelAnimal.m_spine.timeScale = 1f;

                        duelAnimal.LoopAnimation(0.08f, new Vector3(-20f, 10f));

                        ShowAnimalSurprise(showAnimalSurprisePt);

                        // Only the first animal to arrive starts the boss speech; ShowMenu, called
                        // by name through Invoke, hides the speech 2 seconds later.
                        if (!isShowBossSpeech)
                        {
                            isShowBossSpeech = true;

                            ShowBossSpeech();

                            Invoke("ShowMenu", 2f);
                        }
                    });
            }
            else
            {
                duelAnimal.cacheTransform.localPosition = m_myAnimalPositions[i];
                duelAnimal.HideAnimal();
            }
        }
        // With an empty deck no Move callback will fire, so the speech and menu start right away;
        // on this path ShowBossSpeech runs before this call assigns m_raidBoss, so it only plays a
        // voice if a boss object already exists.
        if (!haveAnimal && !isShowBossSpeech)
        {
            isShowBossSpeech = true;
            ShowBossSpeech();
            Invoke("ShowMenu", 2f);
        }

        // Refresh binds deck animals to their DuelAnimal objects and sums m_totalAnimalHp; it
        // needs m_duelAnimals filled by the loop above.
        Refresh();

        for (int i = 0; i < m_duelAnimals.Count; i++)
        {
            AnimalDeathSpine deathSpine = NewAnimalDeathSpine(m_myDuleAnimalParent);
            // Depth 161 + i * 4 puts each death animation one layer above its own animal.
            deathSpine.SetDepth(DEFAULT_ANIMAL_DEPTH + 1 + i * 4);
            deathSpine.cacheTransform.localPosition = m_myAnimalPositions[i];
            deathSpine.cacheTransform.localScale = new Vector3(0.7f, 0.7f, 1f);
            m_myDeathSpines.Add(deathSpine);
        }

        m_raidBoss = NewRaidBossGameObject(m_enemyDuleAnimalParent);
        if (m_raidBoss)
        {
            m_raidBoss.Show(raidBossData);
            m_raidBoss.Reset();
        }

        if (m_bossSpeechLabel)
        {
            // Random.Range with int bounds excludes the upper bound, so any speech entry can be
            // picked; an empty Speech array makes the range (0, 0).
            int index = UnityEngine.Random.Range(0, raidBossData.Speech.Length);
            m_bossSpeechLabel.text = LangPack.Get(raidBossData.Speech[index]);
        }

        // The boss death animation uses the same prefab as the animals' ones, but it is placed 85
        // units up under the enemy parent and drawn above the boss.
        GameObject prefabDeathSpine = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.Prefab, "EA/AnimalDeathSpine");
        if (prefabDeathSpine)
        {
            GameObject go = GameObject.Instantiate(prefabDeathSpine);
            go.transform.parent = m_enemyDuleAnimalParent;
            go.transform.localPosition = new Vector3(0f, 85f, 0f);
            go.transform.localScale = Vector3.one;
            m_bossDeathSpine = go.GetComponent<AnimalDeathSpine>();
            if (m_bossDeathSpine)
            {
                m_bossDeathSpine.SetDepth(DEFAULT_BOSS_DEPTH + 5);
            }
        }


    }
    /// <summary>
    /// Re-binds each occupied deck slot to its DuelAnimal, installs the death and debuff-finished
    /// callbacks, and recomputes m_totalAnimalHp from the animals' hp; empty slots are hidden.
    /// Assumes m_duelAnimals has at least WeekRaidDeck.Length entries.
    /// </summary>
    public void Refresh()
    {
        m_totalAnimalHp = 0;
        for (int i = 0; i < EAUser.Instance.WeekRaidDeck.Length; i++)
        {
            EAAnimal animal = EAUser.Instance.WeekRaidDeck[i];
            if (animal != null)
            {
                m_duelAnimals[i].Show(animal, false, DEFAULT_ANIMAL_DEPTH + i * 4, true);
                animal.duelAnimal = m_duelAnimals[i];
                // On death the animal is hidden, the death animation of the same slot is played,
                // and any skill effects attached to it are removed; the index search works because
                // both lists share slot order.
                animal.DeathCallback = (DuelAnimal duelAnimal) =>
                    {
                        duelAnimal.HideAnimal();

                        for (int j = 0; j < m_duelAnimals.Count; j++)
                        {
                            if (duelAnimal == m_duelAnimals[j])
                            {
                                m_myDeathSpines[j].Show(null);
                                break;
                            }
                        }

                        if (m_raidEffectManager)
                        {
                            m_raidEffectManager.HideAll(duelAnimal);
                        }
                    };

                // Runs when a debuff such as Freeze wears off: removes that skill's effect from
                // the animal and returns it to idle, undoing the StopAnimation done by the Freeze
                // skill.
                m_duelAnimals[i].FinishedDebufferCallback = (DebufferData debuffData, DuelAnimal duelAnimal) =>
                    {
                        Debug.Log("FinishedDebufferCallback");
                        if (m_raidEffectManager)
                        {
                            m_raidEffectManager.Hide(debuffData.skillData.skillType, duelAnimal);
                        }
                        if (duelAnimal)
                        {
                            duelAnimal.IdleAnimation();
                        }
                    };

                m_totalAnimalHp += animal.hp;
            }
			else
			{
                m_duelAnimals[i].HideAnimal();
			}
        }
    }

    /// <summary>
    /// Prepares a rematch: the turn clock restarts, HP and RPS of every present animal are
    /// restored, death animations are hidden, both HP bars are refilled, and the menu is shown
    /// again. It does not change status; GameStart moves it back to Play.
    /// </summary>
    public void Reset()
    {
		m_elTime = 0;
		// With m_isMyTurn false, the first Update turn after GameStart is the boss's, because
		// GameStart has already launched an animal attack.
		m_isMyTurn = false;

        if (m_raidBoss)
        {
            m_raidBoss.Reset();
        }

        if (m_bossHpProgressBar)
        {
            m_bossHpProgressBar.Reset();
        }
		if (m_bossDeathSpine)
		{
			m_bossDeathSpine.Hide();
		}
        for (int i = 0; i < m_myDeathSpines.Count; i++)
        {
            m_myDeathSpines[i].Hide();
        }
		for (int i = 0; i < EAUser.Instance.WeekRaidDeck.Length; i++)
		{
			if (EAUser.Instance.WeekRaidDeck[i])
			{
				m_duelAnimals[i].Animal.ResetHP();
                m_duelAnimals[i].Animal.ResetRPS();
                
				m_duelAnimals[i].ShowAnimal();
                m_duelAnimals[i].Refresh();
                m_duelAnimals[i].IdleAnimation();
			}
        }

		if (m_animalProgressBar)
		{
			m_animalProgressBar.Set(1, true);
		}

        if (m_raidPopup)
        {
            m_raidPopup.ShowNotIngameMenu();
        }

        ShowMenu();
    }

    /// <summary>
    /// Ignored while already in Play, so repeated calls don't stack attack coroutines. The animals
    /// strike at once, the boss answers 2 seconds later, and turns then alternate.
    /// </summary>
    public void GameStart()
    {
		if (status != Status.Play)
		{
            status = Status.Play;
            
            animalAttack();

            // A touch hit deals 5% of the team's summed attack, e.g. attacks 100 and 60 give 8
            // damage per touch.
            m_touchAttack = 0;
            for (int i = 0; i < m_duelAnimals.Count; i++)
            {
                if (m_duelAnimals[i].Animal)
                {
                    m_touchAttack += m_duelAnimals[i].Animal.attack * 0.05f;
                }
            }
        }
    }
    /// <summary>
    /// Time.timeScale is set back to 1 so the 1-second Invoke delay and the popup run at normal
    /// speed.
    /// </summary>
    public void GameOver(bool isWin)
    {
        status = Status.GameOver;

        Debug.Log(string.Format("GameOver {0}", isWin));

        Time.timeScale = 1f;
        Invoke("_gameOver", 1f);
    }
    void _gameOver()
    {
        // Reward popup for this boss; one of its handlers calls Reset for another round and the
        // other closes all popups.
        var data = new EARaidRewardPopupData(m_raidBoss);
        PopupUI.ShowPopup(PopupType.EARaidRewardPopup, data, () =>
            {
                Reset();
            }, () =>
            {
                PopupUI.HideAllPopup();
            });
    }

    /// <summary>
    /// Time built up toward the next turn and whose turn it is; both are cleared by Reset.
    /// </summary>
    float m_elTime;
    bool m_isMyTurn;

    void Update()
    {
		if (status == Status.Play)
        {
            m_elTime += Time.deltaTime;
            // Subtracting the interval instead of zeroing keeps the leftover, e.g. 2.03 s built up
            // leaves 0.03 s, so turns don't drift. The timer only runs in Play, so SkillDelay
            // holds the next turn back.
            if (STANDARD_ATTACK_TIME < m_elTime)
            {
                m_elTime -= STANDARD_ATTACK_TIME;
                if (m_isMyTurn)
                {
                    animalAttack();
                }
                else
                {
                    bossAttack();
                }
                m_isMyTurn = !m_isMyTurn;
            }
        }
    }
    void animalAttack()
    {
        StartCoroutine(_animalAttack());
    }
    /// <summary>
    /// Each slot attacks in order, with 0.2 s between attackers; a slot is skipped when it is
    /// hidden or at 0 HP, and the boss's HP is checked again before every slot so the volley stops
    /// once the boss dies.
    /// </summary>
    IEnumerator _animalAttack()
    {
        for (int index = 0; index < m_duelAnimals.Count; index++)
        {
            if (m_raidBoss)
            {
                if (0 < m_raidBoss.currentHP)
                {
                    if (m_duelAnimals[index].status == DuelAnimal.Status.Show)
                    {
                        if (0 < m_duelAnimals[index].Animal.CurrentHP)
                        {
                            // A frozen animal calls Turn instead of attacking.
                            if (m_duelAnimals[index].isDebuffer(EASkillData.SkillType.Freeze))
                            {
                                m_duelAnimals[index].Turn();
                            }
                            else
                            {
                                int hitCount = 1;
                                // The DoubleAttack equipment value acts as a probability: with 0.3
                                // the roll in [0, 1] is below it about 30% of the time and the
                                // animal hits twice, 0.1 s apart.
                                if (m_duelAnimals[index].Animal.GetEquipItemValue(EASkillData.SkillType.DoubleAttack) > UnityEngine.Random.Range(0f ,1f))
                                {
                                    hitCount++;
                                }
                                   
                                m_duelAnimals[index].AttackAnimation();

                                for (int hitIndex = 0; hitIndex < hitCount; hitIndex++)
                                {
                                    // Damage comes from the animal's GetDamage against the boss's
                                    // Defence with unit type Bird, and is applied through its
                                    // callback to HitBoss.
                                    m_duelAnimals[index].Animal.GetDamage(EAAnimalData.UnitType.Bird, m_raidBoss.Data.Defence,
                                        (bool isCritical, float damage) =>
                                        {
                                            HitBoss(damage, isCritical);
                                        });

                                    if (hitCount != 1)
                                    {
                                        yield return new WaitForSeconds(0.1f);
                                    }
                                }
                                yield return new WaitForSeconds(0.2f);
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Touch damage is never critical and does not play the boss's hit animation.
    /// </summary>
    public void TouchAttack()
    {
        HitBoss(m_touchAttack, false, false);
    }
    float m_touchAttack;
    /// <summary>
    /// Changes boss HP by the given damage; AddHp calls back when the boss dies, which hides it
    /// and, after its death animation, reports a win. The bar value is the remaining fraction, e.g.
    /// 2500 of 10000 HP gives 0.25.
    /// </summary>
    void HitBoss(float damage, bool isCritical, bool hitAnimation = true)
    {
        m_raidBoss.AddHp(damage, isCritical,
            () =>
            {
                m_raidBoss.Hide();
                if (m_bossDeathSpine)
                {
                    m_bossDeathSpine.Show(() =>
                        {
                            GameOver(true);
                        });
                }
            });

		if (hitAnimation)
		{
			m_raidBoss.HitAnimation();
		}

        if (m_bossHpProgressBar)
        {
            m_bossHpProgressBar.SetValue(m_raidBoss.currentHP / m_raidBoss.Data.HP);
        }
    }
    /// <summary>
    /// Picks up to TargetCount random slots among shown animals (status Show, not an HP check). For
    /// Freeze, animals already frozen are left out so a freeze never lands twice. E.g. four shown
    /// animals and TargetCount 2: the list is shuffled, then cut to its first two entries; with
    /// TargetCount 5 all four are returned in shuffled order.
    /// </summary>
    List<int> _getValidSkillDuelAnimalIndexs(EASkillData skillData)
    {
        List<int> targetIndexs = new List<int>();

        for (int i = 0; i < m_duelAnimals.Count; i++)
        {
            if (null != m_duelAnimals[i] && DuelAnimal.Status.Show == m_duelAnimals[i].status)
            {
                // 냉동공격은 냉동당하지 않은 동물만 가능.
                if (skillData.skillType != EASkillData.SkillType.Freeze
                    || (skillData.skillType == EASkillData.SkillType.Freeze && !m_duelAnimals[i].isDebuffer(EASkillData.SkillType.Freeze)))
                {
                    targetIndexs.Add(i);
                }
            }
        }

        int targetCount = Mathf.Min(targetIndexs.Count, skillData.TargetCount);
        for (int i = 0; i < targetIndexs.Count; i++)
        {
            // Each position is swapped with a random position anywhere in the list.
            int changeIndex = UnityEngine.Random.Range(0, targetIndexs.Count);
            int value = targetIndexs[i];
            targetIndexs[i] = targetIndexs[changeIndex];
            targetIndexs[changeIndex] = value;
        }
        if (targetIndexs.Count > skillData.TargetCount)
        {
            targetIndexs.RemoveRange(skillData.TargetCount, targetIndexs.Count - skillData.TargetCount);
        }

        return targetIndexs;
    }
    /// <summary>
    /// Runs the boss's turn. The cumulative SkillTriggerRates pick a skill: with rates [0.2, 0.3] a
    /// roll of 0.35 passes 0.2, then 0.5 &gt; 0.35 selects skill 1; a roll of 0.6 matches none and
    /// falls back to a normal attack on a single target.
    /// </summary>
    void bossAttack()
    {
        if (null == m_raidBoss)
        {
            return;
        }

        EASkillData skillData = null;

        float randomRate = UnityEngine.Random.Range(0f, 1f);
		float trigger = 0;
        for (int i = 0; i < m_raidBoss.Data.SkillTriggerRates.Length; i++)
        {
			trigger += m_raidBoss.Data.SkillTriggerRates [i];
			if (trigger > randomRate)
            {
                skillData = EASkillTable.GetData(m_raidBoss.Data.Skills [i]);
				Debug.Log (string.Format("Boss Skill Attack {0}", skillData.id));
                break;
            }
        }

        // A chosen skill only acts when m_raidEffectManager is assigned; otherwise the boss does
        // nothing this turn.
        if (skillData != null)
        {
            if (m_raidEffectManager)
            {
                if (skillData.skillType == EASkillData.SkillType.CriticalSkill)
                {
                    // Targets are chosen before the attack animation starts, then every chosen
                    // animal takes a critical-flagged hit when the animation reports back; damage
                    // reflected by an animal is sent back to the boss through HitBoss.
                    var targetIndexs = _getValidSkillDuelAnimalIndexs(skillData);
                    m_raidBoss.AttackNormal(() =>
                    {
                        for (int i = 0; i < targetIndexs.Count; i++)
                        {
                            var duelAnimal = m_duelAnimals [targetIndexs [i]];
                            m_raidBoss.GetDamage (m_raidBoss.Data.Attack, duelAnimal.Animal.Data.unitType,
                                duelAnimal.Animal.defence,
                                true, (bool isCritical, float damage) => {

                                    duelAnimal.Animal.AddHP(new AttackData(-damage, isCritical, 1, m_raidBoss.Data.unitType, true, true, true, true, false, true),
                                        (float reflectDamage) => {
                                            HitBoss (-reflectDamage, false);
                                        });
                                });
                        }
                        CheckAnimalHps ();
                    });

                }
                else
                {
                    // AttackSkill's callback applies the skill; CheckAnimalHps at its end runs
                    // right after the switch, so for EnvoyOfDeath and Breathe it runs before their
                    // delayed damage, and those cases check again themselves.
                    m_raidBoss.AttackSkill(() =>
                        {
                            switch (skillData.skillType)
                            {
                                case EASkillData.SkillType.ClawAttack:
                                    { 
                                        // Each target is hit, reflected damage goes back to the
                                        // boss, and a claw effect is drawn above the animal
                                        // (offset 5.9, 114.4) at its depth + 3.
                                        var indexs = _getValidSkillDuelAnimalIndexs(skillData);
                                        for (int i = 0; i < indexs.Count; i++)
                                        {
                                            var duelAnimal =m_duelAnimals [indexs [i]];

                                            m_raidBoss.GetDamage(m_raidBoss.Data.Attack, duelAnimal.Animal.Data.unitType, duelAnimal.Animal.defence, 
                                                true, (bool isCritical, float damage) => {
                                                    duelAnimal.Animal.AddHP(new AttackData(-damage, isCritical, 1, m_raidBoss.Data.unitType, true, true, false, true),
                                                        (float reflectDamage) => {
                                                        HitBoss(-reflectDamage, false);
                                                    });

														Vector3 pt = duelAnimal.cacheTransform.localPosition + new Vector3(5.9f, 114.4f);
														m_raidEffectManager.Show(skillData.skillType, duelAnimal.Depth + 3, pt, null);
                                                });
                                        }
                                    }
                                    SoundManager.instance.PlaySound(SoundManager.SoundType.effect, skillData.Sound, false);
                                    break;
                                case EASkillData.SkillType.InstantDeath:
                                    {
										// Same hit on each target but reflected damage is dropped,
										// and the effect is drawn at depth + 5.
										var indexs = _getValidSkillDuelAnimalIndexs(skillData);
										for (int i = 0; i < indexs.Count; i++)
										{
											var duelAnimal = m_duelAnimals[indexs[i]];
											Vector3 pt = duelAnimal.cacheTransform.localPosition + new Vector3(5.9f, 114.4f);
											m_raidEffectManager.Show(skillData.skillType, duelAnimal.Depth + 5, pt, () =>
												{
												}, null);
											m_raidBoss.GetDamage(m_raidBoss.Data.Attack, duelAnimal.Animal.Data.unitType, duelAnimal.Animal.defence,
												true, (bool isCritical, float damage) => {

												duelAnimal.Animal.AddHP(new AttackData(-damage, isCritical, 1, m_raidBoss.Data.unitType, true, true),
													(float reflectDamage) =>
													{
													});
											});
										}
                                    }
                                    SoundManager.instance.PlaySound(SoundManager.SoundType.effect, skillData.Sound, false);
                                    break;
                                case EASkillData.SkillType.EnvoyOfDeath:
                                    {
										// SkillDelay stops Update's turn timer until the effect
										// finishes; only then are targets picked, so animals
										// hidden during the effect are left out. The effect uses
										// fixed depth 209 and position (91, 228), and the sound
										// plays at once.
										this.status = Status.SkillDelay;
										m_raidEffectManager.Show(skillData.skillType, 209, new Vector3(91, 228),
                                            () =>
                                            {
                                                Debug.Log("Finished effec");
                                                this.status = Status.Play;
										        var indexs = _getValidSkillDuelAnimalIndexs(skillData);
										        for (int i = 0; i < indexs.Count; i++)
										        {
											        var duelAnimal = m_duelAnimals[indexs[i]];
											        m_raidBoss.GetDamage(m_raidBoss.Data.Attack, duelAnimal.Animal.Data.unitType, duelAnimal.Animal.defence,
												        true, (bool isCritical, float damage) => {

												        duelAnimal.Animal.AddHP(new AttackData(-damage, isCritical, 1, m_raidBoss.Data.unitType, true, true),
													        (float reflectDamage) =>
													        {
													        });
                                                        CheckAnimalHps();
											        });
										        }
                                            }, 
                                            null);
									}
                                    SoundManager.instance.PlaySound(SoundManager.SoundType.effect, skillData.Sound, false);
                                    break;
                                case EASkillData.SkillType.Freeze:
                                    {
										// Freeze deals no damage: each target gets the effect tied
										// to it, the debuff and a stopped animation, and the sound
										// plays once per target. Refresh's
										// FinishedDebufferCallback undoes this.
										var indexs = _getValidSkillDuelAnimalIndexs(skillData);
										for (int i = 0; i < indexs.Count; i++)
										{
											var duelAnimal = m_duelAnimals[indexs[i]];
											Vector3 pt = duelAnimal.cacheTransform.localPosition + new Vector3(5.9f, 114.4f);
											m_raidEffectManager.Show(skillData.skillType, duelAnimal.Depth + 3, pt, 
                                                () =>
                                                {
                                                    Debug.Log("Finished effec");
                                                },
                                                duelAnimal);
                                            duelAnimal.Debuffer(skillData);
											duelAnimal.StopAnimation();
                                            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, skillData.Sound, false);
										}
                                    }
                                    break;
                                case EASkillData.SkillType.Breathe:
                                    {
                                        // Like EnvoyOfDeath this pauses turns during an effect at
                                        // depth 0 and the origin; when it ends, damage is dealt,
                                        // reflected damage goes back to the boss, and the sound
                                        // plays after the effect instead of at once.
                                        this.status = Status.SkillDelay;
                                        m_raidEffectManager.Show(skillData.skillType, 0, Vector3.zero, () =>
                                        {
                                            this.status = Status.Play;
                                            var indexs = _getValidSkillDuelAnimalIndexs(skillData);
                                            for (int i = 0; i < indexs.Count; i++)
                                            {
                                                var duelAnimal = m_duelAnimals[indexs[i]];

                                                m_raidBoss.GetDamage(m_raidBoss.Data.Attack, duelAnimal.Animal.Data.unitType, duelAnimal.Animal.defence,
                                                    true, (bool isCritical, float damage) => {

                                                        duelAnimal.Animal.AddHP(new AttackData(-damage, isCritical, 1, m_raidBoss.Data.unitType, true, true, false, true),
                                                            (float reflectDamage) =>
                                                            {
                                                                HitBoss(-reflectDamage, false);
                                                            });
                                                    });
                                            }
                                            CheckAnimalHps();
                                            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, skillData.Sound, false);
                                        });

                                    }
                                    break;
                            }

                            CheckAnimalHps();
                        });
                }
            }
        }
        else
        {
            // A normal attack hits only the first shown animal in slot order; the break stops
            // after one target.
            m_raidBoss.AttackNormal(() =>
                {
                    for (int i = 0; i < m_duelAnimals.Count; i++)
                    {
                        if (null != m_duelAnimals[i])
                        {
                            if (DuelAnimal.Status.Show == m_duelAnimals[i].status)
                            {
                                m_raidBoss.GetDamage(m_raidBoss.Data.Attack, m_duelAnimals[i].Animal.Data.unitType,
                                    m_duelAnimals[i].Animal.defence,
                                    false, (bool isCritical, float damage) => {

                                        m_duelAnimals[i].Animal.AddHP(new AttackData(-damage, isCritical, 1, m_raidBoss.Data.unitType, true, false, true, true, false, true),
                                            (float reflectDamage) => {
                                                        
                                                HitBoss(-reflectDamage, false);
                                            });
                                    });
                                break;
                            }
                        }
                    }
                    CheckAnimalHps();
                });
        }
    }

    /// <summary>
    /// Sums CurrentHP of shown animals into the team HP bar, e.g. 75 of a starting 300 gives 0.25,
    /// with values below zero shown as 0. Reaching 0 reports a loss; since this check sits inside
    /// the bar test, loss detection only happens when m_animalProgressBar is assigned.
    /// </summary>
    void CheckAnimalHps()
    {
        if (m_animalProgressBar)
        {
			float curHp = 0;
            for (int i = 0; i < m_duelAnimals.Count; i++)
            {
                if (null != m_duelAnimals [i])
                {
                    if (DuelAnimal.Status.Show == m_duelAnimals [i].status)
                    {
                        curHp += m_duelAnimals [i].Animal.CurrentHP;
                    }
                }
            }
            
            m_animalProgressBar.Set(Mathf.Max(0, curHp / m_totalAnimalHp), true);

			if (0 >= curHp)
			{
				GameOver(false);
			}
        }
    }

    /// <summary>
    /// Each factory loads its prefab from the asset bundle, instantiates it under the given parent
    /// at the local origin, and returns its component, or null when the prefab cannot be loaded.
    /// </summary>
    DuelAnimal NewDuelAnimalGameObject(Transform parent)
    {
        GameObject prefab = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.Prefab, "EA/DuelAnimal");
        if (prefab)
        {
            GameObject go = GameObject.Instantiate(prefab);
            go.transform.parent = parent;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;

            return go.GetComponent<DuelAnimal>();
        }
        return null;
    }
    AnimalDeathSpine NewAnimalDeathSpine(Transform parent)
    {
        GameObject prefab = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.Prefab, "EA/AnimalDeathSpine");
        if (prefab)
        {
            GameObject go = GameObject.Instantiate(prefab);
            go.transform.parent = parent;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;

            return go.GetComponent<AnimalDeathSpine>();
        }
        return null;
    }


    RaidBoss NewRaidBossGameObject(Transform parent)
    {
        GameObject prefab = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.Prefab, "EA/DuelRaidBoss");
        if (prefab)
        {
            GameObject go = GameObject.Instantiate(prefab);
            go.transform.parent = parent;
            go.transform.localPosition = Vector3.zero;
            // The boss is scaled to 0.9 on x and y.
            go.transform.localScale = new Vector3(0.9f, 0.9f, 1f);

            return go.GetComponent<RaidBoss>();
        }
        return null;
    }
    /// <summary>
    /// Returns null when no surprise parent is assigned or the prefab is missing.
    /// </summary>
    public AnimalSurprise CreateAnimalSurprise()
    {
        if (this.m_animalSurpriseParent)
        {
            var prefab = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.Prefab, "EA/Raid/AnimalSurprise");
            if (prefab)
            {
                var go = GameObject.Instantiate(prefab);
                go.transform.parent = this.m_animalSurpriseParent;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;

                return go.GetComponent<AnimalSurprise>();
            }
        }

        return null;
    }
    /// <summary>
    /// Shows the first bubble not already on screen at depth 190; when every bubble is showing,
    /// nothing is displayed.
    /// </summary>
    public void ShowAnimalSurprise(Vector3 pt)
    {
        for (int i = 0; i < this.m_animalSurprises.Count; i++)
        {
            var animalSurprise = this.m_animalSurprises[i];
            if (animalSurprise.status != AnimalSurprise.Status.Show)
            {
                animalSurprise.Show(190, pt);
                break;
            }
        }
    }

    void ShowBossSpeech()
    {
        if (m_raidBoss)
        {	
            // Bosses with id 5 or below share the dragon voice; others use a clip name built from
            // their Model and Skin.
            if (5 >= m_raidBoss.Data.id)
            {
                SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "boss_voice_dragon", false);
            }
            else
            {
                SoundManager.instance.PlaySound(SoundManager.SoundType.effect, 
                    string.Format("boss_voice_{0}_{1}", m_raidBoss.Data.Model, m_raidBoss.Data.Skin), false);
            }
        }

        if (m_bossSpeechObject)
        {
            m_bossSpeechObject.SetActive(true);
        }
    }
    void HideBossSpeech()
    {
        if (m_bossSpeechObject)
        {
            m_bossSpeechObject.SetActive(false);
        }
    }
    /// <summary>
    /// Called by name through Invoke after the intro and directly by Reset; it swaps the speech for
    /// the menu and restarts the battle music only when music is enabled.
    /// </summary>
    void ShowMenu()
    {
        HideBossSpeech();

        if (m_menuObject)
        {
            m_menuObject.SetActive(true);
        }

        SoundManager.instance.StopBgm();
        if (PlayerPrefsManager.IsOnMusic())
        {
            SoundManager.instance.PlayBgm(SoundManager.SoundType.bgm, "boss_vs", 1f);
        }
    }
}
