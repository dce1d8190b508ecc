/*
 * Spawns map effect prefabs at given world positions. When no prefab is assigned, each Show method
 * loads it through ResourceManager on first use and keeps it in the matching field. Occupy and
 * lost effects wait 0.1 seconds in a coroutine and then destroy themselves after five seconds.
 * Attack and warning clones appear at once and are not destroyed here; ShowSectorWarning returns
 * its clone to the caller.
 */
using UnityEngine;
using System.Collections;


public class UIMapEffect : MonoBehaviour {
	public GameObject effSectorOccupy;
	public GameObject effSectorLost;
	public GameObject effSectorAttack;
	public GameObject effSectorWarning;

	public void ShowSectorOccupy(Vector3 pos) {
		if (effSectorOccupy == null) {
			effSectorOccupy = ResourceManager.Load("Misc/prefab", "fab_wm_win01", typeof(GameObject)) as GameObject;
		}

		// The string form of StartCoroutine passes a single argument, here the position.
		StartCoroutine("CoShowSectorOccupy", pos);
	}

	private IEnumerator CoShowSectorOccupy(Vector3 pos) {
		yield return new WaitForSeconds(.1f);  // 타이밍 상 너무 바로 하는 경우가 있다

		GameObject clone = Instantiate(effSectorOccupy) as GameObject;
		clone.transform.position = pos;
		
		// Destroy with a delay removes the clone five seconds after it appears.
		Destroy(clone, 5f);
	}

	public void ShowSectorLost(Vector3 pos) {
		if (effSectorLost == null) {
			effSectorLost = ResourceManager.Load("Misc/prefab", "fab_wm_lose01", typeof(GameObject)) as GameObject;
		}
		
		StartCoroutine("CoShowSectorLost", pos);
	}

	private IEnumerator CoShowSectorLost(Vector3 pos) {
		yield return new WaitForSeconds(.1f);  // 타이밍 상 너무 바로 하는 경우가 있다
		
		GameObject clone = Instantiate(effSectorLost) as GameObject;
		clone.transform.position = pos;
		
		Destroy(clone, 5f);
	}

	public void ShowSectorAttack(Vector3 pos) {
		if (effSectorAttack == null) {
			effSectorAttack = ResourceManager.Load("Misc/prefab", "fab_wm_areaattack", typeof(GameObject)) as GameObject;
		}

		// This clone has no timed Destroy, so it remains until something else removes it.
		GameObject clone = Instantiate(effSectorAttack) as GameObject;
		clone.transform.position = pos;
	}

	public GameObject ShowSectorWarning(Vector3 pos) {
		if (effSectorWarning == null) {
			effSectorWarning = ResourceManager.Load("Misc/prefab", "fab_wm_warning", typeof(GameObject)) as GameObject;
		}
		
		GameObject clone = Instantiate(effSectorWarning) as GameObject;
		clone.transform.position = pos;

		return clone;
	}
}
