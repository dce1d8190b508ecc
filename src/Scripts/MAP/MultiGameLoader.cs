/*
 * Starts loading the multiplayer scene additively, then removes the temporary camera component and
 * this loader once loading stops.
 */
using UnityEngine;

public class MultiGameLoader : MonoBehaviour
{
	Camera uiCamera = null;
	
	void Awake()
	{
		uiCamera = GameObject.Find("UICameraTemp").camera;
		Application.LoadLevelAdditiveAsync("Scene MultiGame");
	}

	void Update()
	{
		if(Application.isLoadingLevel == false)
		{
			Destroy(uiCamera);
			Destroy(gameObject.GetComponent<MultiGameLoader>());
		}
	}
}
