/*
 * Coordinates menus, HUD and overlays. It keeps lists of registered UI and HUD elements to wake or
 * sleep together, and exposes calls that show, hide or toggle single elements such as fades, the
 * main menu, the pause and options screens and the progression menu. Several of these calls chain
 * their steps through the game controller's timer factory. It also places one status circle per
 * effect in twenty horizontal slots and removes it again by the effect's list node.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ui : MonoBehaviour {
	protected GameController GAME;
	[SerializeField] LocationOverviewUI locationOverview;
	[SerializeField] LocationUI locationUI;
	[SerializeField] UiElement credits, fadeScreen, whiteFadeScreen, mainMenuLogo, mainMenuButtons, mainMenuStream;
	[SerializeField] Animator mainMenuEmblem, mainMenuText;
	[SerializeField] UiElement loadingScreen;
	[SerializeField] UiElement deathScreen;
	[SerializeField] UiCanvasGroup criticalScreen;
	[SerializeField] HudElement healthBar;
	[SerializeField] UiElement progressionMenu, killsCounter;
	[SerializeField] HudElement focusBar;
	[SerializeField] UiElement flashOverview;
	[SerializeField] GameObject hudCanvasObject, statusCirclePrefab;
	[SerializeField] UiElement pauseScreen, optionsMenu;
	List<UiElement> activeUiElements = new List<UiElement>();
	List<HudElement> activeHudElements = new List<HudElement>();
	public bool hudAwake = true, uiAwake = true;
	Dictionary<LinkedListNode<Effect>, UIGridElement> statusCircleList = new Dictionary<LinkedListNode<Effect>, UIGridElement>();
	/// <summary>
	/// One flag per status-circle slot; true marks the slot as occupied.
	/// </summary>
	bool[] counterPositionArray = new bool[20];


	void Start() {
		GAME = GameObject.FindWithTag("GameController").GetComponent<GameController>();
		// One second after start, if a location is active and the HUD is awake, the location
		// overview shows for two seconds, and one second later the location UI appears. If the HUD
		// is asleep at the first check, the whole sequence is skipped.
		GAME.TimerFactory.CreateAnonymous(1.0f, () => {
			if (GAME.ActiveLocation != null) {
				if (!hudAwake) {
					return;
				}
				locationOverview.UiAwake();
				GAME.TimerFactory.CreateAnonymous(2.0f, () => {
					locationOverview.UiSleep();
					GAME.TimerFactory.CreateAnonymous(1.0f, () => {
						locationUI.UiAwake();
					});
				});
			}
		});
	}

	public void Register(UiElement subscriber) {
		activeUiElements.Add(subscriber);
	}

	public void Register(HudElement subscriber) {
		activeHudElements.Add(subscriber);
	}

	public void UiAwake() {
		// An element is called only when its state must change.
		foreach(UiElement i in activeUiElements) {
			if (!i.awake) {
				i.UiAwake();
			}
		}
		uiAwake = true;
	}
	public void HudAwake() {
		foreach (HudElement i in activeHudElements) {
			if (!i.awake) {
				i.UiAwake();
			}
		}
		hudAwake = true;
	}
	public void UiSleep() {
		foreach (UiElement i in activeUiElements) {
			if (i.awake) {
				i.UiSleep();
			}
		}
		uiAwake = false;
	}
	public void HudSleep() {
		foreach (HudElement i in activeHudElements) {
			if (i.awake) {
				i.UiSleep();
			}
		}
		hudAwake = false;
	}


	public void OpenCredits() {
		credits.UiAwake();
	}

	/// <summary>
	/// onEnd goes to an anonymous timer of the same duration, so it fires once the fade's time has
	/// elapsed.
	/// </summary>
	public void FadeToBlack(float duration = 0.66f, System.Action onEnd = null) {
		fadeScreen.UiAwake();
		GAME.TimerFactory.CreateAnonymous(duration, onEnd);
	}

	public void FadeToWhite(float duration = 0.66f, System.Action onEnd = null) {
		whiteFadeScreen.UiAwake();
		GAME.TimerFactory.CreateAnonymous(duration, onEnd);
	}

	public void FadeInFromBlack(float duration = 0.66f, System.Action onEnd = null) {
		fadeScreen.UiSleep();
		// The black and white fade-ins both use a queueable timer named "Ui FadeInTransition".
		GAME.TimerFactory.CreateQueueable("Ui FadeInTransition", duration, onEnd);
	}

	public void FadeInFromWhite(float duration = 0.66f, System.Action onEnd = null) {
		whiteFadeScreen.UiSleep();
		GAME.TimerFactory.CreateQueueable("Ui FadeInTransition", duration, onEnd);
	}

	public void DisplayMainMenu() {
		mainMenuLogo.UiAwake();
		// The animators stay off for the three seconds the logo shows alone, then start together
		// with the music, stream and buttons.
		mainMenuEmblem.enabled = false;
		mainMenuText.enabled = false;
		GAME.TimerFactory.CreateAnonymous(3f, () => {
			GAME.Music.PlayMainMenuSong();
			mainMenuEmblem.enabled = true;
			mainMenuText.enabled = true;
			mainMenuStream.UiAwake();
			mainMenuButtons.UiAwake();
		});
	}

	public void ToggleLoadingScreen() {
		GAME.Music.StopPlay();
		loadingScreen.ToggleWake();
	}

	public void DisplayDeathScreen() {
		deathScreen.UiAwake();
		deathScreen.UpdateDisplay();
	}

	public void DisplayCriticalScreen() {
		criticalScreen.UiAwake();
	}

	public void SleepCriticalScreen() {
		criticalScreen.UiSleep();
	}

	public void UpdateHealthBar(float health) {
		healthBar.UpdateDisplay(health);
	}

	public void DisplaySkills() {
		// The player's interacting flag is set on opening and cleared on closing, so it always
		// follows the menu.
		if (progressionMenu.awake) {
			progressionMenu.UiSleep();
			GAME.Player.interacting = false;
		} else {
			progressionMenu.UiAwake();
			GAME.Player.interacting = true;
		}
	}

	public void DisplayScoreboard(bool display) {
		if (display) {
			killsCounter.UiAwake();
		} else {
			killsCounter.UiSleep();
		}
	}

	public void UpdateKills(int amount) {
		if(killsCounter == null) {
			return;
		}
		killsCounter.UpdateDisplay(amount);
	}

	public void UpdateFocus(float amount) {
		if (!focusBar.awake) {
			focusBar.UiAwake();
		}
		focusBar.UpdateDisplay(amount);
	}

	public void ToggleFlashOverview() {
		if (flashOverview.awake) {
			flashOverview.UiSleep();
		} else {
			flashOverview.UiAwake();
		}
	}

	public void UpdateFlashOverview(int solidsNumber, int comboistsNumber, int professionalsNumber, int juggernaughtsNumber) {
		flashOverview.UpdateDisplay(solidsNumber, comboistsNumber, professionalsNumber, juggernaughtsNumber);
	}

	public void CreateStatusCircle(LinkedListNode<Effect> effect) {
		int i = 0;
		// Takes the lowest free slot: with slots 0 and 1 in use, i is 2 and the circle sits 30
		// units right of and 10 below the HUD canvas.
		for(; counterPositionArray[i]; i++) { }
		counterPositionArray[i] = true;

		GameObject statusCircle = Instantiate(statusCirclePrefab, hudCanvasObject.transform.position, Quaternion.identity, hudCanvasObject.transform);
		statusCircle.transform.position += new Vector3(15 * i, -10f);
		statusCircle.GetComponent<StatusCircleUI>().AddEffectReference(effect);

		UIGridElement ui = new UIGridElement {
			uiObject = statusCircle,
			counterPosition = i
		};

		// Keyed by list node, so each node has at most one circle; Dictionary.Add throws if the
		// same node is added twice.
		statusCircleList.Add(effect, ui);
	}

	public void RemoveStatusCircle(LinkedListNode<Effect> effect) {
		UIGridElement element;
		if (statusCircleList.TryGetValue(effect, out element)) {
			// Freeing the slot lets the next circle reuse it; a node without a circle is ignored.
			counterPositionArray[element.counterPosition] = false;
			Destroy(element.uiObject);
			statusCircleList.Remove(effect);
		}
	}

	struct UIGridElement {
		public GameObject uiObject;
		public int counterPosition;
	}

	public void TogglePause() {
		// With options open, this returns to the pause screen and leaves the time scale at 0.
		// Otherwise it resumes at scale 1 or freezes at 0.
		if (optionsMenu.awake) {
			ToggleOptions();
		} else if (pauseScreen.awake) {
			Time.timeScale = 1f;
			pauseScreen.UiSleep();
		} else {
			Time.timeScale = 0;
			pauseScreen.UiAwake();
		}
	}

	public void ToggleOptions() {
		pauseScreen.ToggleWake();
		optionsMenu.ToggleWake();
	}

	public void SaveAndExit() {
		// When called while paused, this restores the time scale to 1 and hides the pause screen
		// before the main menu loads.
		TogglePause();
		GAME.LoadScene("MainMenu");
	}

	public void ChangeMasterVolume(float newVolume) {
		GAME.ChangeMasterVolume(newVolume);
	}

	public void ChangeSFXVolume(float newVolume) {
		GAME.ChangeSFXVolume(newVolume);
	}

	public void ChangeMusicVolume(float newVolume) {
		GAME.ChangeMusicVolume(newVolume);
	}
}
