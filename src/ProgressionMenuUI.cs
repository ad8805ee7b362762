/*
 * Slides the progression menu's seven decorations, title plane and two layers between
 * far-off-screen and on-screen local positions, and wakes or sleeps seven canvas-group transitions
 * along the way. TransitionStart snaps every object to where the move begins. TransitionTick
 * advances the move in stages, picked by comparing the inherited elapsedTime with fractions of
 * duration. TransitionEnd snaps everything to its final place. The readonly awake destinations are
 * shared by all three methods, and waking refreshes the skills layer before anything moves.
 */
using UnityEngine;

public class ProgressionMenuUI : UiElement {
	[SerializeField] UiSkills skillsLayer;
	/// <summary>
	/// Decorations 5–7 and the camel and blue layers have no stored positions; their literal
	/// coordinates repeat in every method, so each copy must be changed together.
	/// </summary>
	[SerializeField] GameObject decoration1, decoration2, decoration3, decoration4, decoration5, decoration6, decoration7, titlePlane, camelLayer, blueLayer;
	/// <summary>
	/// Decorations 1–4 are drawn to this point in the first third of a wake and snapped to it
	/// partway through a sleep.
	/// </summary>
	[SerializeField] Vector3 unitedPoint;
	[SerializeField] UiCanvasGroup transition1, transition2, transition3, transition4, transition5, transition6, transition7;
	readonly Vector3 decoration1DestinationAwake = new Vector3(-20.5f, 3f, 0f);
	readonly Vector3 decoration2DestinationAwake = new Vector3(-21.3f, 3.6f, 0f);
	readonly Vector3 decoration3DestinationAwake = new Vector3(-21.9f, 4.2f, 0f);
	readonly Vector3 decoration4DestinationAwake = new Vector3(-22.5f, 4.8f, 0f);
	readonly Vector3 titlePlaneDestinationAwake = new Vector3(-1.9f, 5.6f, 0f);


	public override void TransitionStart(bool goingToSleep) {
		// Sleeping starts from the shown layout, whatever positions the objects currently hold.
		if(goingToSleep) {
			decoration1.transform.localPosition = decoration1DestinationAwake;
			decoration2.transform.localPosition = decoration2DestinationAwake;
			decoration3.transform.localPosition = decoration3DestinationAwake;
			decoration4.transform.localPosition = decoration4DestinationAwake;
			decoration5.transform.localPosition = new Vector3(-25f, 7f, 0f);
			decoration6.transform.localPosition = new Vector3(-25f, 5.85f, 0f);
			decoration7.transform.localPosition = new Vector3(-24f, 5.8f, 0f);
			titlePlane.transform.localPosition = titlePlaneDestinationAwake;
			camelLayer.transform.localPosition = new Vector3(-16.3f, -20f, 0f);
			blueLayer.transform.localPosition = new Vector3(-24f, 5.8f, 0f);
		
		} else {
			// Waking parks everything thousands of units to the left, so nothing is visible until
			// TransitionTick brings it in.
			skillsLayer.UpdateDisplay();
			decoration1.transform.localPosition = new Vector3(-2500f, 3f, 0f);
			decoration2.transform.localPosition = new Vector3(-3500f, 3.6f, 0f);
			decoration3.transform.localPosition = new Vector3(-4500f, 4.2f, 0f);
			decoration4.transform.localPosition = new Vector3(-5500f, 4.8f, 0f);
			decoration5.transform.localPosition = new Vector3(-6500f, 7f, 0f);
			decoration6.transform.localPosition = new Vector3(-7500f, 5.85f, 0f);
			decoration7.transform.localPosition = new Vector3(-8500f, 5.8f, 0f);
			titlePlane.transform.localPosition = new Vector3(-950f, 5.6f, 0f);
			camelLayer.transform.localPosition = new Vector3(-1050f, -20f, 0f);
			blueLayer.transform.localPosition = new Vector3(-1150f, 5.8f, 0f);
		}
	}

	public override void TransitionTick(bool goingToSleep) {
		if (goingToSleep) {
			// While sleeping, time is measured as remaining = duration - elapsedTime, and the
			// else-if chain runs exactly one window per tick. With duration 5: remaining ≥ 4.75
			// hides the title and layers and wakes the transitions; 4.5–4.75 removes decoration7,
			// 4.25–4.5 decoration6 and 4–4.25 decoration5; 3.33–4 gathers decorations 1–4;
			// 1.67–3.33 sends them off-screen; below 1.67 nothing moves.
			if(duration - elapsedTime >= 4.75f * duration / 5f) {
				// Here the factor remaining / (0.95·duration) is at least 1, and Vector3.Lerp
				// clamps it, so the title plane lands on its off-screen point on the first tick
				// instead of easing.
				titlePlane.transform.localPosition = Vector3.Lerp(titlePlane.transform.localPosition, new Vector3(-950f, 5.6f, 0f), (duration - elapsedTime) / (4.75f * duration / 5f));
				camelLayer.transform.localPosition = new Vector3(-1050f, -20f, 0f);
				blueLayer.transform.localPosition = new Vector3(-1150f, 5.8f, 0f);
				// These calls repeat on every tick that falls in this window.
				transition1.UiAwake();
				transition2.UiAwake();
				transition3.UiAwake();
				transition4.UiAwake();
				transition5.UiAwake();
				transition6.UiAwake();
				transition7.UiAwake();
			} else if(duration - elapsedTime >= 4.5f * duration / 5f) {
				decoration7.transform.localPosition = new Vector3(-8500f, 5.8f, 0f);
			} else if(duration - elapsedTime >= 4.25f * duration / 5f) {
				decoration6.transform.localPosition = new Vector3(-7500f, 5.85f, 0f);
			} else if (duration - elapsedTime >= 4f * duration / 5f) {
				decoration5.transform.localPosition = new Vector3(-6500f, 7f, 0f);
			} else if (duration - elapsedTime >= 2f * duration / 3f) {
				// The factor remaining / (2·duration/3) is at least 1 here, so decorations 1–4
				// snap to unitedPoint. In the next window remaining / (duration/3) is likewise at
				// least 1, which snaps them to their off-screen points.
				decoration1.transform.localPosition = Vector3.Lerp(decoration1.transform.localPosition, unitedPoint, (duration - elapsedTime) / (duration * 2f / 3f));
				decoration2.transform.localPosition = Vector3.Lerp(decoration2.transform.localPosition, unitedPoint, (duration - elapsedTime) / (duration * 2f / 3f));
				decoration3.transform.localPosition = Vector3.Lerp(decoration3.transform.localPosition, unitedPoint, (duration - elapsedTime) / (duration * 2f / 3f));
				decoration4.transform.localPosition = Vector3.Lerp(decoration4.transform.localPosition, unitedPoint, (duration - elapsedTime) / (duration * 2f / 3f));
			} else if (duration - elapsedTime >= duration / 3f) {
				decoration1.transform.localPosition = Vector3.Lerp(decoration1.transform.localPosition, new Vector3(-2500f, 3f, 0f), (duration - elapsedTime) / (duration / 3f));
				decoration2.transform.localPosition = Vector3.Lerp(decoration2.transform.localPosition, new Vector3(-3500f, 3.6f, 0f), (duration - elapsedTime) / (duration / 3f));
				decoration3.transform.localPosition = Vector3.Lerp(decoration3.transform.localPosition, new Vector3(-4500f, 4.2f, 0f), (duration - elapsedTime) / (duration / 3f));
				decoration4.transform.localPosition = Vector3.Lerp(decoration4.transform.localPosition, new Vector3(-5500f, 4.8f, 0f), (duration - elapsedTime) / (duration / 3f));
			}
		} else {
			// Waking uses elapsed time directly. Each Lerp starts from the object's current
			// position with factor elapsed/(duration/3), which grows from 0 to 1, so decorations
			// 1–4 ease in from off-screen and reach unitedPoint by the end of the first third.
			if(elapsedTime <= duration / 3f) {
				decoration1.transform.localPosition = Vector3.Lerp(decoration1.transform.localPosition, unitedPoint, elapsedTime / (duration / 3f));
				decoration2.transform.localPosition = Vector3.Lerp(decoration2.transform.localPosition, unitedPoint, elapsedTime / (duration / 3f));
				decoration3.transform.localPosition = Vector3.Lerp(decoration3.transform.localPosition, unitedPoint, elapsedTime / (duration / 3f));
				decoration4.transform.localPosition = Vector3.Lerp(decoration4.transform.localPosition, unitedPoint, elapsedTime / (duration / 3f));
			} else if (elapsedTime <= 2f * duration / 3f) {
				// Here the factor elapsed/(2·duration/3) runs from 0.5 to 1, so each tick closes
				// at least half of the remaining gap to the awake positions.
				decoration1.transform.localPosition = Vector3.Lerp(decoration1.transform.localPosition, decoration1DestinationAwake, elapsedTime / (duration * 2f / 3f));
				decoration2.transform.localPosition = Vector3.Lerp(decoration2.transform.localPosition, decoration2DestinationAwake, elapsedTime / (duration * 2f / 3f));
				decoration3.transform.localPosition = Vector3.Lerp(decoration3.transform.localPosition, decoration3DestinationAwake, elapsedTime / (duration * 2f / 3f));
				decoration4.transform.localPosition = Vector3.Lerp(decoration4.transform.localPosition, decoration4DestinationAwake, elapsedTime / (duration * 2f / 3f));
			} else {
				// These are independent ifs, so on the first tick past two thirds all four run.
				// Later ticks rerun only those whose threshold has not passed: with duration 5,
				// decoration5 stops being set after elapsed 4, while the title block runs until
				// 4.75.
				if(elapsedTime <= 4f * duration / 5f) {
					decoration5.transform.localPosition = new Vector3(-25f, 7f, 0f);
				}
				if (elapsedTime <= 4.25f * duration / 5f) {
					decoration6.transform.localPosition = new Vector3(-25f, 5.85f, 0f);
				}
				if (elapsedTime <= 4.5f * duration / 5f) {
					decoration7.transform.localPosition = new Vector3(-24f, 5.8f, 0f);
				}
				if (elapsedTime <= 4.75f * duration / 5f) {
					// In this block elapsed/(0.95·duration) lies between about 0.7 and 1, so the
					// title plane closes most of its remaining gap each tick.
					titlePlane.transform.localPosition = Vector3.Lerp(titlePlane.transform.localPosition, titlePlaneDestinationAwake, elapsedTime / (4.75f * duration / 5f));
					camelLayer.transform.localPosition = new Vector3(-16.3f, -20f, 0f);
					blueLayer.transform.localPosition = new Vector3(-24f, 5.8f, 0f);
					transition1.UiSleep();
					transition2.UiSleep();
					transition3.UiSleep();
					transition4.UiSleep();
					transition5.UiSleep();
					transition6.UiSleep();
					transition7.UiSleep();
				}
			}
		}
	}

	public override void TransitionEnd(bool goingToSleep) {
		// Sleeping ends with every object off-screen, at one tenth of the x values TransitionStart
		// uses for waking (decoration1 at -250 instead of -2500).
		if (goingToSleep) {
			decoration1.transform.localPosition = new Vector3(-250f, 3f, 0f);
			decoration2.transform.localPosition = new Vector3(-350f, 3.6f, 0f);
			decoration3.transform.localPosition = new Vector3(-450f, 4.2f, 0f);
			decoration4.transform.localPosition = new Vector3(-550f, 4.8f, 0f);
			decoration5.transform.localPosition = new Vector3(-650f, 7f, 0f);
			decoration6.transform.localPosition = new Vector3(-750f, 5.85f, 0f);
			decoration7.transform.localPosition = new Vector3(-850f, 5.8f, 0f);
			titlePlane.transform.localPosition = new Vector3(-950f, 5.6f, 0f);
			camelLayer.transform.localPosition = new Vector3(-1050f, -20f, 0f);
			blueLayer.transform.localPosition = new Vector3(-1150f, 5.8f, 0f);
		} else {
			decoration1.transform.localPosition = decoration1DestinationAwake;
			decoration2.transform.localPosition = decoration2DestinationAwake;
			decoration3.transform.localPosition = decoration3DestinationAwake;
			decoration4.transform.localPosition = decoration4DestinationAwake;
			decoration5.transform.localPosition = new Vector3(-25f, 7f, 0f);
			decoration6.transform.localPosition = new Vector3(-25f, 5.85f, 0f);
			decoration7.transform.localPosition = new Vector3(-24f, 5.8f, 0f);
			titlePlane.transform.localPosition = titlePlaneDestinationAwake;
			camelLayer.transform.localPosition = new Vector3(-16.3f, -20f, 0f);
			blueLayer.transform.localPosition = new Vector3(-24f, 5.8f, 0f);
		}
	}
}
