/*
 * Heads-up text that pops up an XP gain, or a kill or XP-loss message. Each Show call sets the
 * text and restarts a coroutine that scales the text up from half size, holds it, then fades and
 * shrinks it before hiding it.
 */
using UnityEngine;
using System.Collections;

public class UIMultiShootHud : AuiWindow
{
// instances
	public TextMesh textXP;
	public TextMesh textKill;

// values
	Color colorXp;
	Color colorKill;
	
// Events
	void Awake()
	{
		textXP.gameObject.SetActiveRecursively(false);
		// Reading renderer.material gives this renderer its own material copy. Making that copy
		// the shared material lets the coroutines recolor it through sharedMaterial without
		// touching other renderers, and the starting color is kept for each replay.
		Material mtrl = textXP.renderer.material;
		textXP.renderer.sharedMaterial = mtrl;
		colorXp = mtrl.color;

		textKill.gameObject.SetActiveRecursively(false);
		Material mtrl1 = textKill.renderer.material;
		textKill.renderer.sharedMaterial = mtrl1;
		colorKill = mtrl1.color;
	}

	public void ShowXP(int xp)
	{
		textXP.text = "XP +" + xp;
		
		// Restarting by name cuts off any running animation, so a new value replays from the
		// start.
		StopCoroutine("WaitForHideXP");
		StartCoroutine("WaitForHideXP");
	}

	IEnumerator WaitForHideXP()
	{
		Color color = colorXp;
		color.a = 1;

		yield return new WaitForSeconds(0.1f);
		textXP.gameObject.SetActiveRecursively(true);
		textXP.renderer.sharedMaterial.color = color;

		float scale = 0.5f;
		textXP.transform.localScale = Vector3.one * scale;
		// Grows at 4 units per second, so going from 0.5 to 1 takes about 0.125 s, followed by a
		// 0.5 s hold.
		while(scale < 1)
		{
			scale += Time.deltaTime * 4;
			if(scale > 1)
				scale = 1;
			textXP.transform.localScale = Vector3.one * scale;
			yield return 1;
		}

		yield return new WaitForSeconds(0.5f);

		// Fade out
		while(color.a > 0)
		{
			color.a -= Time.deltaTime * 2;
			if(color.a < 0)
				color.a = 0;
			textXP.renderer.sharedMaterial.color = color;

			scale = color.a;
			if(scale < 0.3f)
				scale = 0.3f;
			textXP.transform.localScale = Vector3.one * scale;
			yield return 1;
		}

		textXP.gameObject.SetActiveRecursively(false);
	}

	public void ShowXPDec(int xp)
	{
		textKill.text = "XP -" + xp;
		
		StopCoroutine("WaitForHideKill");
		StartCoroutine("WaitForHideKill");
	}

	/// <summary>
	/// Shares textKill and its coroutine with ShowXPDec, so the later call replaces the other's
	/// text.
	/// </summary>
	public void ShowKillCount(int kills)
	{
		textKill.text = kills + " Kill";
		
		StopCoroutine("WaitForHideKill");
		StartCoroutine("WaitForHideKill");
	}
	
	IEnumerator WaitForHideKill()
	{
		Color color = colorKill;
		color.a = 1;

		textKill.gameObject.SetActiveRecursively(true);
		textKill.renderer.sharedMaterial.color = color;

		float scale = 0.5f;
		textKill.transform.localScale = Vector3.one * scale;
		while(scale < 1)
		{
			scale += Time.deltaTime * 4;
			if(scale > 1)
				scale = 1;
			textKill.transform.localScale = Vector3.one * scale;
			yield return 1;
		}

		yield return new WaitForSeconds(0.5f);

		// Fade out
		while(color.a > 0)
		{
			color.a -= Time.deltaTime * 2;
			if(color.a < 0)
				color.a = 0;
			textKill.renderer.sharedMaterial.color = color;

			scale = color.a;
			if(scale < 0.3f)
				scale = 0.3f;
			textKill.transform.localScale = Vector3.one * scale;
			yield return 1;
		}

		textKill.gameObject.SetActiveRecursively(false);
	}
}
