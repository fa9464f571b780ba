/*
 * Runs a timed duel between the player's animal and an enemy animal. Awake builds a DuelAnimal
 * view and a death effect under each parent transform. ShowMyAnimal and ShowEnemyAnimal bind the
 * EAAnimal data, link each animal to the other as its enemy, and hook death callbacks that end the
 * duel. After Play sets the status to Playing, FixedUpdate alternates attacks every 0.9 seconds
 * and raises EventTurnCallback every few full rounds. Reset clears the counters and the status so
 * the layer can run another duel.
 */
using UnityEngine;
using System;

public class EADuelLayer : MonoBehaviour {
	public enum Status {
		Playing,
		End,

		None,
	}

	public Status status = Status.None;
	/// <summary>
	/// Number of full rounds before the first event callback; later intervals are drawn at random
	/// from 3 to 5.
	/// </summary>
	private const int DEFAULT_RPS_TURN = 3;
	/// <summary>
	/// Seconds between two attacks, with the two sides taking turns.
	/// </summary>
	private const float STANDARD_ATTACK_TIME = 0.9f;
	public DuelAnimal m_myDuelAnimal;
	public DuelAnimal m_enemyDuelAnimal;
	public Action<bool> FinishedCallback;
	public Action EventTurnCallback;

	public Action WillFinishedCallback;
	public Transform m_myDuleAnimalParent;
	public Transform m_enemyDuleAnimalParent;

	private bool _isEndDuel = false;
	private bool _isMyTurn = true;
	/// <summary>
	/// Counts down full rounds until EventTurnCallback fires.
	/// </summary>
	private int _eventTurn = DEFAULT_RPS_TURN;
	private int _turn;
	public int Turn {
		get {
			return _turn;
		}
	}

	private AnimalDeathSpine m_myDeathSpine;
	private AnimalDeathSpine m_enemyDeathSpine;

	private int m_depth			= 0;
	private EAAnimal m_myAnimal	= null;
	private EAAnimal m_enemyAnimal = null;

	void Awake() {
		m_myDuelAnimal = NewDuelAnimalGameObject(m_myDuleAnimalParent);
		m_enemyDuelAnimal = NewDuelAnimalGameObject(m_enemyDuleAnimalParent);
		m_myDeathSpine = NewAnimalDeathSpine(m_myDuleAnimalParent);
		m_enemyDeathSpine = NewAnimalDeathSpine(m_enemyDuleAnimalParent);
	}
	DuelAnimal NewDuelAnimalGameObject(Transform parent) {
		GameObject duelAnimalGameObject = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.Prefab, "EA/DuelAnimal");
		if (duelAnimalGameObject) {
			GameObject newObj = Instantiate(duelAnimalGameObject);
			newObj.transform.parent = parent;
			newObj.transform.localPosition = Vector3.zero;
			newObj.transform.localScale = Vector3.one;

			return newObj.GetComponent<DuelAnimal>();
		}
		return null;
	}

	AnimalDeathSpine NewAnimalDeathSpine(Transform parent) {
		GameObject animalDeathSpineGameObject = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.Prefab, "EA/AnimalDeathSpine");
		if (animalDeathSpineGameObject) {
			GameObject newObj = Instantiate(animalDeathSpineGameObject);
			newObj.transform.parent = parent;
			newObj.transform.localPosition = new Vector3(0, 40, 0);
			newObj.transform.localScale = Vector3.one;

			return newObj.GetComponent<AnimalDeathSpine>();
		}
		return null;
	}

	/// <summary>
	/// The enemy is drawn at the given depth, and the player's animal and both death effects one
	/// level above it; the death effects stay hidden until a death shows them.
	/// </summary>
	public void SetDepth(int depth) {
		m_depth = depth;

		if (m_enemyDuelAnimal) {
			m_enemyDuelAnimal.setZOrder(depth);
		}
		if (m_myDuelAnimal) {
			m_myDuelAnimal.setZOrder(depth + 1);
		}
		if (m_myDeathSpine) {
			m_myDeathSpine.SetDepth(depth + 1);
			m_myDeathSpine.cacheGameObject.SetActive(false);
		}
		if	(m_enemyDeathSpine) {
			m_enemyDeathSpine.SetDepth(depth + 1);
			m_enemyDeathSpine.cacheGameObject.SetActive(false);
		}
	}

	public void Show(EAAnimal myAnimal, EAAnimal enemyAnimal) {
		ShowMyAnimal(myAnimal);
		ShowEnemyAnimal(enemyAnimal);
	}

	/// <summary>
	/// Shows only the enemy; the player's animal is left as it is.
	/// </summary>
	public void Show(EAAnimal enemyAnimal, bool isMyAnimalResetInstant, bool isEnemyShowMove, Action enemyShowFinishedCallback) {
		ShowEnemyAnimal(enemyAnimal, isEnemyShowMove, enemyShowFinishedCallback);
	}

	public void ShowMyAnimal(EAAnimal myAnimal, bool isResetInstant = true) {
		m_myAnimal = myAnimal;
		if (myAnimal) {
			// The player's death ends the duel as a loss and plays the player-side death effect.
			myAnimal.DeathCallback = (duelAnimal) => {
				EndDuel(false, m_myDeathSpine);
				m_myDuelAnimal.HideAnimal();
			};

			if (m_myDuelAnimal) {
				m_myDuelAnimal.Show(myAnimal, false, m_depth + 1, isResetInstant);
			}
		}
		// The enemy view stays hidden until ShowEnemyAnimal turns it on.
		if (m_enemyDuelAnimal) {
			m_enemyDuelAnimal.cacheGameObject.SetActive(false);
		}
	}

	public void ShowEnemyAnimal(EAAnimal enemy, bool isShowMove = false, Action showFinishedCallback = null) {
		m_enemyAnimal = enemy;
		if (m_enemyAnimal) {
			m_enemyDuelAnimal.cacheGameObject.SetActive(true);

			m_enemyAnimal.DeathCallback = (duelAnimal) => {
				EndDuel(true, m_enemyDeathSpine);
				m_enemyDuelAnimal.HideAnimal();
			};
			// The enemy is linked to whichever player animal is held at this moment; ShowMyAnimal
			// does not create this link itself.
			m_enemyAnimal.setEnemyAnimal (m_myAnimal);
			if (m_enemyDuelAnimal) {
				m_enemyDuelAnimal.Show(m_enemyAnimal, true, m_depth, true);
			}

			if (isShowMove) {
				// The enemy starts 500 units to the right and slides into its slot over 1 second;
				// its speech appears after it arrives.
				m_enemyDuelAnimal.cacheTransform.localPosition = new Vector3(500, 0);
				m_enemyDuelAnimal.Move(Vector3.zero, 1f, ()=>{
					if (showFinishedCallback != null) {
						showFinishedCallback();
					}
					m_enemyDuelAnimal.ShowSpeech(true);
				});
			} else {
				// Without the slide, the speech appears after 0.5 s through Invoke, which finds
				// the method by its name string.
				Invoke("ShowEnemySpeech", 0.5f);
			}
		}

		if (m_myAnimal) {
			m_myAnimal.setEnemyAnimal(m_enemyAnimal);
		}
	}

	void ShowEnemySpeech() {
		m_enemyDuelAnimal.ShowSpeech(false);
	}

	/// <summary>
	/// The End status stops attacks in FixedUpdate. WillFinishedCallback fires at once, while
	/// FinishedCallback waits for the death effect to finish and never fires if there is no effect.
	/// </summary>
	void EndDuel(bool win, AnimalDeathSpine spine) {
		status = Status.End;
		_isEndDuel = true;
		if (WillFinishedCallback != null) {
			WillFinishedCallback();
		}
		if (spine) {
			spine.Show(()=>{
				if (FinishedCallback != null) {
					FinishedCallback(win);
				}
			});
		}
	}

	/// <summary>
	/// Stops the duel without callbacks or a death effect.
	/// </summary>
	public void EndDuel() {
		status = Status.End;
		_isEndDuel = true;
	}

	public void Reset() {
		_isEndDuel = false;
		_isMyTurn = true;
		// Zeroing the timer makes the next duel's first attack wait a full 0.9 s.
		_elTime = 0;
		_eventTurn = DEFAULT_RPS_TURN;
		_turn = 0;
		status = Status.None;
	}

	public void Play() {
		status = Status.Playing;
		if (m_enemyDuelAnimal) {
			m_enemyDuelAnimal.HideSpeech();
		}
	}

	float _elTime = 0f;
	void FixedUpdate() {
		switch(status) {
			case Status.Playing: {
				_elTime += Time.deltaTime;
				if (STANDARD_ATTACK_TIME < _elTime) {
					// Subtracting keeps the leftover time, so 0.95 s of elapsed time leaves 0.05 s
					// toward the next attack.
					_elTime -= STANDARD_ATTACK_TIME;
					if (_isMyTurn) {
						m_myDuelAnimal.Attack();
					} else {
						m_enemyDuelAnimal.Attack();
					}
					_isMyTurn = !_isMyTurn;
					// A round counts once the turn returns to the player, so with a count of 3 the
					// callback fires right after the third enemy attack.
					if (_isMyTurn) {
						_turn++;
						_eventTurn--;
					}
					if (_eventTurn <= 0) {
						if (EventTurnCallback != null) {
							EventTurnCallback();
						}
						// The integer Random.Range leaves out its upper bound, so the next
						// interval is 3, 4 or 5 rounds.
						_eventTurn = UnityEngine.Random.Range(DEFAULT_RPS_TURN, DEFAULT_RPS_TURN + 3);
					}
				}
			}
				break;
		}
	}

	public void TouchAttack() {
		// Taps count only while the duel is playing.
		if (m_myAnimal && status == Status.Playing) {
			m_myAnimal.TouchAttack();
		}
	}
}
