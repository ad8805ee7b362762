/*
 * A UiElement that fades a SpriteRenderer's alpha instead of moving it. Sleeping goes from 1 to 0
 * and waking from 0 to 1, and only the alpha channel changes.
 */
using UnityEngine;

public class UiFadeSprite : UiElement
{
    SpriteRenderer sprite;

    void ChangeAlpha(float newAlpha)
    {
        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, newAlpha);
    }

    protected override void Start()
    {
        // Fetched before base.Start, because base.Start calls TransitionEnd, which needs the
        // renderer.
        sprite = GetComponent<SpriteRenderer>();
        base.Start();
    }

    public override void TransitionStart(bool goingToSleep)
    {
        if (goingToSleep)
            ChangeAlpha(1);
        else
            ChangeAlpha(0);
    }

    public override void TransitionTick(bool goingToSleep)
    {
        // The 1.5 factor finishes the fade at two thirds of duration. With a duration of 0.6 the
        // target alpha is reached at 0.4 s, and Mathf.Lerp clamps the rest.
        if (goingToSleep)
            ChangeAlpha(Mathf.Lerp(1, 0, elapsedTime / duration * 1.5f));
        else
            ChangeAlpha(Mathf.Lerp(0, 1, elapsedTime / duration * 1.5f));
    }

    public override void TransitionEnd(bool goingToSleep)
    {
        if (goingToSleep)
            ChangeAlpha(0);
        else
            ChangeAlpha(1);
    }
}
