/*
 * One button in the skill tree. On Start it registers with its UiSkills master and shows its
 * ability's name and its cost with a leading plus, such as "+3". Select passes the click to the
 * master, and ChangeColor tints its background.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiSkillsElement : MonoBehaviour
{
    [SerializeField] UiSkills master;
    [SerializeField] Text thumbName;
    [SerializeField] Image background;
    [SerializeField] Text skillPoints;

    public Ability ability;

    void Start()
    {
        // Registration happens here, so the master only recolours elements whose Start has already
        // run.
        master.activeElements.Add(this);
        skillPoints.text = "+" + ability.pointsRequired;
        thumbName.text = ability.name;
    }

    public void Select()
    {
        master.Select(ability, this);
    }

    public void ChangeColor(Color newColor)
    {
        background.color = newColor;
    }
}
