/*
 * Wires the pause window's close button to close the current window. It also provides Quit, which
 * leaves the room, returns to the menu and logs an analytics event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class PauseWindow : MonoBehaviour
{
	public Button closeButton;

	public void Setup()
	{
		// Clears earlier listeners so that calling Setup repeatedly does not stack close handlers.
		closeButton.onClick.RemoveAllListeners();
		closeButton.onClick.AddListener(() =>
		{
			GameController.instance.scene.CloseCurrentWindow();
		});
	}
	public void Quit()
	{
		GameController.instance.LeaveRoom();
		GameController.instance.scene.ShowScreen(Screens.menu);
		GameController.instance.scene.CloseCurrentWindow();
        Analytics.CustomEvent("DefeatButton", new Dictionary<string, object>());
    }

	void Update()
	{

	}
}
