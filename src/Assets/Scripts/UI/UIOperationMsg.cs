/*
 * Shows a message over its background and fades both out after two seconds, then deactivates
 * itself. Show makes both materials fully opaque and restarts the fade coroutine. A new message
 * during a fade therefore starts the two-second wait again.
 */
using UnityEngine;
using System.Collections;


public class UIOperationMsg : MonoBehaviour {
	public TextMesh textOperMsg;
	public GameObject backOperMsg;

	public void Show(string message) {
		gameObject.SetActiveRecursively(true);
		textOperMsg.text = message;

		// After the first fade, sharedMaterial is this renderer's own copy, so these writes
		// restore its opacity.
		Material mtr = textOperMsg.renderer.sharedMaterial;
		Color color = mtr.color;
		color.a = 1.0f;
		mtr.color = color;
		mtr = backOperMsg.renderer.sharedMaterial;
		color = mtr.color;
		color.a = 1.0f;
		mtr.color = color;

		StopCoroutine("HideOperationMsg");
		StartCoroutine("HideOperationMsg");
	}

	private IEnumerator HideOperationMsg() {
		yield return new WaitForSeconds(2.0f);
		while (true) {
			// Assigning renderer.material back to sharedMaterial makes the alpha changes apply to
			// this renderer's own material.
			textOperMsg.renderer.sharedMaterial = textOperMsg.renderer.material;
			Material mtr = textOperMsg.renderer.sharedMaterial;
			Color color = mtr.color;
			// Alpha drops by 2 per second, so it falls from 1 to 0 in about half a second. The
			// loop ends when the text reaches 0, before the background is updated in that frame.
			color.a -= Time.deltaTime * 2.0f;
			if (color.a <= 0f) {
				break;
			}
			mtr.color = color;

			backOperMsg.renderer.sharedMaterial = backOperMsg.renderer.material;
			mtr = backOperMsg.renderer.sharedMaterial;
			color = mtr.color;
			color.a -= Time.deltaTime * 2.0f;
			mtr.color = color;

			// Yielding a non-null value resumes the loop on the next frame.
			yield return 1;
		}
		gameObject.SetActiveRecursively(false);
	}
}
