/*
 * Sends a tap on skin button i to ChooseSkin(i), and the back button to BackFromSkinChose.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChooseSkinController : MonoBehaviour
{
	public Button[] skinButtons;
	public Button backButton;

	// Use this for initialization
	void Start()
	{
		for (int i = 0; i < skinButtons.Length; i++)
		{
			// Copied on each pass so each listener keeps its own number; capturing i would give
			// every button the final value.
			int skin = i;
			skinButtons[i].onClick.AddListener(() =>
			{
				GameController.instance.ChooseSkin(skin);
			});
		}

		backButton.onClick.AddListener(() =>
		{
			GameController.instance.BackFromSkinChose();
		});
	}
}
