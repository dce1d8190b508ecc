/*
 * Stays alive across scene loads and requests a top-centre ad; Hide deactivates and destroys it.
 */
using UnityEngine;


public class UILoading : MonoBehaviour {

	// Use this for initialization
	public void Init () {
		DontDestroyOnLoad(this);
		StoreLib.ShowAd(AdPosition.topCenter);
	}

	public void Hide () {
		gameObject.SetActiveRecursively(false);
		Destroy(gameObject);
	}
}
