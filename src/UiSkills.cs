/*
 * Skill tree panel. UiSkillsElement buttons register in activeElements and call Select, which
 * highlights the chosen element and shows its name, description, prerequisite and a colour-coded
 * learn button. EvaluateColor rates each ability as owned, purchaseable or unpurchaseable from the
 * player's skill points and known abilities, and UpdateDisplay recolours every registered element.
 * Learn checks points, ownership and prerequisite and plays negative feedback on any failure.
 * Otherwise it stores a copy of the ability under its name in the player's ability list and
 * subtracts its cost.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiSkills : UiElement
{
    //The current selected ability.
    Ability selectedAbility;
    UiSkillsElement selectedAbilityElement;
    /// <summary>
    /// Filled by each UiSkillsElement in its own Start.
    /// </summary>
    [HideInInspector] public List<UiSkillsElement> activeElements = new List<UiSkillsElement>();

    //Elements linked to this ability card.
    [SerializeField] Text skillName;
    [SerializeField] Text description;
    [SerializeField] Text skillPoints;
    [SerializeField] Image learn;

    //Colours to represent the current selection.
    [SerializeField] Color unpurchaseable = new Color(1, 0, 0, 1);
    [SerializeField] Color purchaseable = new Color(0, 0, 1, 1);
    [SerializeField] Color owned = new Color(0, 1, 0, 1);
    [SerializeField] Color selected = new Color(135 / 255f, 0, 135 / 255f, 1);

    private Player player;

    [SerializeField] AudioClip selectFeedback;

    protected override void Start()
    {
        // Must run first because it assigns GAME, which the next line reads.
        base.Start();
        player = GAME.Player;
    }

    public override void TransitionStart(bool goingToSleep)
    {
        base.TransitionStart(goingToSleep);
    }

    public void Select(Ability ability, UiSkillsElement abilityElement)
    {
        // Selection is ignored while the panel is asleep.
        if (!awake)
            return;

        // The previous element gets its status colour back. The highlight on the new element is
        // applied after UpdateDisplay, because UpdateDisplay recolours every element.
        if (selectedAbilityElement != null)
            selectedAbilityElement.ChangeColor(EvaluateColor(selectedAbility));

        selectedAbility = ability;
        selectedAbilityElement = abilityElement;

        GAME.Audio.PlayOneShot(selectFeedback, GameController.MasterVolume * GameController.SFXVolume);
        UpdateDisplay();
        selectedAbilityElement.ChangeColor(selected);
    }

    public Color EvaluateColor(Ability ability)
    {
        // Ownership is checked first, so an owned ability shows as owned even with too few points.
        // With 2 points and a cost of 3, an ability not yet owned comes out unpurchaseable.
        bool canAfford = player.Ability.skillPoints >= ability.pointsRequired;

        if (player.Ability.HasAbility(ability))
            return owned;
        else if (canAfford && ability.prerequisite == null)
            return purchaseable;
        else if (canAfford && player.Ability.HasAbility(ability.prerequisite))
            return purchaseable;
        else
            return unpurchaseable;
    }

    public override void UpdateDisplay()
    {
        base.UpdateDisplay();

        //UI.
        skillPoints.text = player.Ability.skillPoints.ToString();

        //Selected ability.
        if (selectedAbility != null)
        {
            // When there is a prerequisite, its name goes first, followed by the description and
            // type description separated by blank lines.
            skillName.text = selectedAbility.name;

            //If we need a precursor.
            if (selectedAbility.prerequisite != null)
                description.text = selectedAbility.prerequisite.name + " must be known.\n\n" + selectedAbility.description + "\n\n" + selectedAbility.typeDescription;
            else
                description.text = selectedAbility.description + "\n\n" + selectedAbility.typeDescription;
                
            learn.color = EvaluateColor(selectedAbility);
        }

        // Recolours every element, including the selected one, which loses its highlight until
        // Select applies it again.
        foreach (UiSkillsElement element in activeElements)
        {
            element.ChangeColor(EvaluateColor(element.ability));
        }
    }

    public void Learn()
    {
        // Nothing happens while the panel is asleep or nothing is selected.
        if (!awake || selectedAbility == null)
            return;

        //Do we have the required skill points?
        if (player.Ability.skillPoints < selectedAbility.pointsRequired)
        {
            GAME.Audio.PlayOneShot(negativeFeedback, GameController.MasterVolume * GameController.SFXVolume);
            return;
        }

        //Did we already know the ability?
        if (player.Ability.HasAbility(selectedAbility))
        {
            GAME.Audio.PlayOneShot(negativeFeedback, GameController.MasterVolume * GameController.SFXVolume);
            return;
        }

        //Do we have the prerequisite?
        if (selectedAbility.prerequisite != null && !player.Ability.HasAbility(selectedAbility.prerequisite))
        {
            GAME.Audio.PlayOneShot(negativeFeedback, GameController.MasterVolume * GameController.SFXVolume);
            return;
        }

        //Add the ability.
        GAME.Audio.PlayOneShot(positiveFeedback, GameController.MasterVolume * GameController.SFXVolume);
        // Instantiate stores a copy rather than the shared ability asset, keyed by the ability's
        // name.
        player.Ability.abilityList[selectedAbility.name] = Instantiate(selectedAbility);
        selectedAbilityElement.ChangeColor(owned);

        // Points are subtracted after the purchase. UpdateDisplay then refreshes the total and
        // every colour, since other abilities may now be unlocked or out of reach.
        player.Ability.skillPoints -= selectedAbility.pointsRequired;

        UpdateDisplay();
    }
}
