/*
 * Runs an Ink story as on-screen dialogue. StartStory builds the Story and flags the player as
 * untargetable, interacting and godded. Each RefreshView then shows the next line, shows a set of
 * choice buttons, or ends the scene. A line is split at its first colon into speaker and text, and
 * a change of speaker is animated by a reused timer that sleeps and re-wakes the speaker panel.
 * Text is revealed one character at a time by a coroutine; a left click moves on unless choices
 * are waiting, and clicking a choice button advances the story.
 */
using Ink.Runtime;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DialogueController : MonoBehaviour
{ 
    Story story;
    [SerializeField] Button buttonPrefab;
    GameController game;
    [SerializeField] UiElement speakerElement;
    /// <summary>
    /// Created once in Start and then reused through Revive on every speaker change, instead of
    /// creating a new timer each time.
    /// </summary>
    TimerFactory.Timer speakerElementChangeSpeakerTransition;
    [SerializeField] UiElement dialogueElement;
    Color friendColour;
    System.Action onEnd;

    /// <summary>
    /// Starts as true so the first StartStory is accepted. While it is false, further StartStory
    /// calls are ignored and Update handles clicks.
    /// </summary>
    bool scenarioComplete = true;
    bool waitingForChoice;

    public string playerName;

    float textSpeed = 0.02f;
    /// <summary>
    /// Compared with the new speaker name to decide whether the speaker panel transition plays.
    /// </summary>
    string previousSpeaker = string.Empty;

    [SerializeField] AudioClip speechSound;

    [SerializeField] Color playerColour = new Color(0, 169 / 255f, 120 / 255f);
    [SerializeField] Color enemyColour = new Color(169 / 255f, 0, 80 / 255f);

    [SerializeField] Shadow speakerTextShadow;
    [SerializeField] TextMeshProUGUI dialogueText;
    [SerializeField] Text speakerText;
    [SerializeField] Transform scrollView;
    [SerializeField] UiCanvasGroup scrollViewObject;

    void Start()
    {
        game = GameObject.FindWithTag("GameController").GetComponent<GameController>();
        speakerElementChangeSpeakerTransition = game.TimerFactory.CreateAnonymous(0.45f, () =>
        {
            speakerElement.UiAwake();
        });
        // Destroyed right after it is created, so it stays idle until RefreshView revives it.
        speakerElementChangeSpeakerTransition.Destroy(false);
    }

    public void StartStory(TextAsset newDialogue, System.Action onEnd = null)
    {
        // A new story is ignored while one is still running.
        if (!scenarioComplete)
            return;

        story = new Story(newDialogue.text);
        this.onEnd = onEnd;

        speakerElement.UiAwake();
        dialogueElement.UiAwake();

        game.Player.targetable = false;
        game.Player.interacting = true;
        game.Player.godded = true;
        scenarioComplete = false;
        RefreshView();
    }

    void Update()
    {
        if (scenarioComplete)
            return;
        
        //Advance to the next part of the dialogue.
        if (Input.GetMouseButtonDown(0) && !waitingForChoice)
        {
            // Stops any running Reveal so it stops writing maxVisibleCharacters to text that
            // RefreshView is about to clear and replace.
            StopAllCoroutines();
            RefreshView();
        }
    }

    /// <summary>
    /// Shows one more character per step, waiting textSpeed × speedModifier seconds between steps.
    /// For example, 50 characters at 0.02 s take about 1 s, and choice text with a modifier of 0.5
    /// takes half that. The speech sound plays on every step, including the last one.
    /// </summary>
    IEnumerator Reveal(TextMeshProUGUI text, float speedModifier = 1)
    {
        text.ForceMeshUpdate();
        // ForceMeshUpdate above makes characterCount match the text that was just set.
        int totalVisible = text.textInfo.characterCount;
        int counter = 0;

        while (true)
        {
            text.maxVisibleCharacters = counter;
            game.Audio.PlayOneShot(speechSound);

            if (counter >= totalVisible)
                yield break;

            counter ++;
            yield return new WaitForSeconds(textSpeed * speedModifier);
        }
    }

    void RefreshView()
    {
        ClearFields();

        if (story.canContinue)
        {
            waitingForChoice = false;

            if (scrollViewObject.awake)
                scrollViewObject.UiSleep();

            if (!speakerElement.awake)
                speakerElement.UiAwake();

            string currentText = story.Continue().Trim();
            // Splits only at the first colon, so "Guard: Stop: now" gives the speaker "Guard" and
            // the text " Stop: now". A line with no colon is shown as the player's inner voice,
            // tinted in the player colour.
            string[] currentArray = currentText.Split(new char[] { ':' }, 2);
            if (currentArray.Length == 1)
            {
                speakerText.text = "Me...";
                dialogueText.text = "<color=#00A978FF>" + currentText + "</color>";
            }
            else
            {
                speakerText.text = currentArray[0];
                // The speaker tag PLY is replaced by playerName.
                if (speakerText.text == "PLY")
                    speakerText.text = playerName;
                dialogueText.text = currentArray[1];
            }

            // Only a change of speaker sleeps the panel. The shadow colour is chosen inside the
            // timer callback: the player colour when the name matches playerName, otherwise the
            // enemy colour.
            if (previousSpeaker != speakerText.text)
            {
                speakerElement.UiSleep();
                speakerElementChangeSpeakerTransition.Revive(0, () =>
                {
                    if (speakerText.text == playerName)
                        speakerTextShadow.effectColor = playerColour;
                    else
                        speakerTextShadow.effectColor = enemyColour;

                    speakerElement.UiAwake();
                });
            }
            previousSpeaker = speakerText.text;

            StartCoroutine(Reveal(dialogueText));
        }
        else if (story.currentChoices.Count > 0)
        {
            waitingForChoice = true;

            if (!scrollViewObject.awake)
                scrollViewObject.UiAwake();

            // Set to playerName so that a player line right after a choice does not start the
            // speaker transition again.
            previousSpeaker = playerName;
            speakerElement.UiSleep();
            speakerElementChangeSpeakerTransition.Revive(0, () =>
            {
                speakerText.text = playerName;
                speakerTextShadow.effectColor = playerColour;
                speakerElement.UiAwake();
            });

            // Each button captures its own Choice, because choice is declared inside the loop
            // body.
            for (int i = 0; i < story.currentChoices.Count; i++)
            {
                Choice choice = story.currentChoices[i];
                Button button = CreateChoiceView(choice.text.Trim());
                button.onClick.AddListener(() => OnClickChoiceButton(choice));
            }
        }
        else
        {
            // The story has no more content and no choices, so the panels close and the player
            // flags are restored.
            speakerElement.UiSleep();
            dialogueElement.UiSleep();

            game.Player.targetable = true;
            game.Player.interacting = false;
            game.Player.godded = false;
            scenarioComplete = true;

            // Runs after scenarioComplete is set, so the callback can start another story.
            if (onEnd != null)
                onEnd();
        }
    }

    void OnClickChoiceButton(Choice choice)
    {
        story.ChooseChoiceIndex(choice.index);
        RefreshView();
    }

    Button CreateChoiceView(string text)
    {
        Button choice = Instantiate(buttonPrefab);
        // Passing false keeps the prefab's local layout instead of its world position.
        choice.transform.SetParent(scrollView.transform, false);

        TextMeshProUGUI choiceText = choice.GetComponentInChildren<TextMeshProUGUI>();
        choiceText.text = text;
        StartCoroutine(Reveal(choiceText, 0.5f));

        return choice;
    }

    void ClearFields()
    {
        dialogueText.text = string.Empty;
        speakerText.text = string.Empty;

        // Unity delays Destroy until the end of the frame, so childCount does not change during
        // the loop and every existing child gets removed.
        for (int i = 0; i < scrollView.childCount; ++i)
            Destroy(scrollView.GetChild(i).gameObject);
    }
}
