using UnityEngine;
using System.Collections;

// The game's ad offers (the shops' free charge, the review offer and the list banner after a game). No ad
// service is reached from here: no ad is shown, nothing is granted, and the offer closes at once.
public class AlphaAdManager : MonoBehaviour {
	public delegate void OnBannerClose();

	public void ShowListAd(OnBannerClose onClose) {
		Close(onClose);
	}

	public void ShowCustomAd(OnBannerClose onClose) {
		Close(onClose);
	}

	public void ShowListBanner(OnBannerClose onClose) {
		Close(onClose);
	}

	void Close(OnBannerClose onClose) {
		Debug.Log("AlphaAdManager: no ad to show");
		if(onClose != null)
			onClose();
	}
}
