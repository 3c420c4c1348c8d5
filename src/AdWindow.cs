/*
 * Fills the out-of-energy popup: the ad button starts an ad and closes the window, the close
 * button just closes it, and clearing listeners first leaves one handler per button on repeated
 * Setup.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdWindow : MonoBehaviour
{
	public Text windowText;
	public Button adButton;
	public Button closeButton;

	public void Setup()
	{
		windowText.text = LocalizedText.LocalString("no_energy");

		adButton.onClick.RemoveAllListeners();
		adButton.onClick.AddListener(() =>
		{
			Dordevel.DordevelAds.ShowAd();
			Close();
		});

		closeButton.onClick.RemoveAllListeners();
		closeButton.onClick.AddListener(Close);
	}

	void Close()
	{
		GameController.instance.scene.CloseWindow(GetComponent<PopupWindow>());
	}
}
