/*
 * Draws a countdown circle for one effect. The fill shrinks as the effect's duration falls against
 * the value recorded when the reference was added. The colour moves from midway between red and
 * green toward red.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StatusCircleUI : MonoBehaviour {
	Image image, placeholderImage;
	Effect effect;
	Color before, after;
	float startingAmount;

	void Start() {
		image = GetComponent<Image>();
		placeholderImage = transform.GetChild(0).GetComponent<Image>();
		before = new Color(placeholderImage.color.r, placeholderImage.color.g, placeholderImage.color.b, 255);
		after = new Color(placeholderImage.color.r, placeholderImage.color.g, placeholderImage.color.b, 0);
	}

	void Update() {
		if(effect != null) {
			image.fillAmount = effect.duration / startingAmount;
			image.color = Color.Lerp(Color.red, Color.green, effect.duration / (startingAmount * 2));
			// At full duration this factor is 3/200 = 0.015, so the child image stays close to its
			// transparent colour.
			placeholderImage.color = Color.Lerp(after, before, effect.duration * 3 / (startingAmount * 200));
		}
	}

	public void AddEffectReference(LinkedListNode<Effect> effect) {
		this.effect = effect.Value;
		startingAmount = effect.Value.duration;
	}
}
