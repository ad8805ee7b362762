/*
 * Fades a CanvasGroup in or out. Input is switched off at the start of a fade-out, and at the
 * start of a fade-in it is switched on according to shouldBlockRaycast. The factor elapsedTime /
 * duration · 1.5 reaches 1 at two thirds of the duration, and Mathf.Lerp clamps it so the end
 * alpha holds after that.
 */
using UnityEngine;

public class UiCanvasGroup : UiElement {
	[SerializeField] CanvasGroup group;
	[SerializeField] bool shouldBlockRaycast = true;

	public override void TransitionStart(bool goingToSleep) {
		if(goingToSleep) {
			group.alpha = 1f;
			group.interactable = false;
			group.blocksRaycasts = false;
		} else {
			group.alpha = 0f;
			group.interactable = shouldBlockRaycast;
			group.blocksRaycasts = shouldBlockRaycast;
		}
	}

	public override void TransitionTick(bool goingToSleep) {
		if (goingToSleep) {
			group.alpha = Mathf.Lerp(1f, 0f, elapsedTime / duration * 1.5f);
		} else {
			group.alpha = Mathf.Lerp(0f, 1f, elapsedTime / duration * 1.5f);
		}
	}

	public override void TransitionEnd(bool goingToSleep) {
		if (goingToSleep) {
			group.alpha = 0f;
			group.interactable = false;
			group.blocksRaycasts = false;
		} else {
			group.alpha = 1f;
			group.interactable = shouldBlockRaycast;
			group.blocksRaycasts = shouldBlockRaycast;
		}
	}
}
