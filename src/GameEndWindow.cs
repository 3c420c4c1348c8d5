using UnityEngine;
using UnityEngine.UI;

public class GameEndWindow : MonoBehaviour
{
	public Text windowText;
	public Button repeatButton;
	public Button menuButton;

	public void Setup(bool isWinner)
	{
		windowText.text = LocalizedText.LocalString(isWinner ? "win" : "lose");

		// Repeat starts a match, whose start closes this window.
		repeatButton.onClick.RemoveAllListeners();
		repeatButton.onClick.AddListener(() =>
		{
			GameController.instance.Repeat();
		});

		// The menu screen closes every window.
		menuButton.onClick.RemoveAllListeners();
		menuButton.onClick.AddListener(() =>
		{
			GameController.instance.scene.ShowScreen(Screens.menu);
		});
	}
}
