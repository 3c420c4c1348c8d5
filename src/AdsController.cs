using UnityEngine;

public class AdsController : MonoBehaviour
{
	public void Init()
	{
		// The event is static: an earlier subscription is dropped so one ad gives one energy.
		Dordevel.DordevelAds.AdClosed -= OnAdClosed;
		Dordevel.DordevelAds.AdClosed += OnAdClosed;
	}

	static void OnAdClosed()
	{
		GameController.instance.player.energy.Value++;
		Debug.Log("ad closed, energy: " + GameController.instance.player.energy.Value);
	}
}
