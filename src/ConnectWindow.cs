/*
 * Shows the connecting popup with a seconds count starting at 0 and rising once a second; cancel
 * stops the count, cancels the match and closes the window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class ConnectWindow : MonoBehaviour
{
	public Text windowText;
	public Button cancelButton;
	public ConnectionCollector timerConnections = new ConnectionCollector();

	public void Setup()
	{
		// The window is cached: a timer left from the last search is stopped first.
		timerConnections.DisconnectAll();

		// Captured by the timer's closure and reset to 0 on each Setup, so every search counts
		// from zero.
		int seconds = 0;
		ShowSeconds(seconds);
		timerConnections.add = Observable.Interval(TimeSpan.FromSeconds(1)).Subscribe(_ =>
		{
			seconds++;
			ShowSeconds(seconds);
		});

		cancelButton.onClick.RemoveAllListeners();
		cancelButton.onClick.AddListener(() =>
		{
			timerConnections.DisconnectAll();
			GameController.instance.CancelMatch();
			GameController.instance.scene.CloseWindow(GetComponent<PopupWindow>());
		});
	}

	void ShowSeconds(int seconds)
	{
		windowText.text = LocalizedText.LocalString("connecting") + " " + seconds;
	}
}
