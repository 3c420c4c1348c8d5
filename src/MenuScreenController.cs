/*
 * Drives the main menu as a stack of button panels. Index 0 is the main level, 1 is reached
 * through Play and 2 is the online level. ShowButtons activates only the panel at the chosen
 * index. It shows the sound toggle only on level 0 and the back button everywhere else, and it
 * shows the lives panel only on level 2. Start wires each button once, and most handlers forward
 * to GameController and log an analytics event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using UnityEngine.Analytics;
using GooglePlayGames.BasicApi;

public class MenuScreenController : MonoBehaviour
{
	public Image RoomProgressBar;
	public Text userName;
	public Text RoomStatus;
	public GameObject[] MenuButtons;
	public GameObject soundToggle;
	public Button PlayButton;
	public Button OnlineButton;
	public Button OfflineButton;
	public Button FastMatchButton;
	public Button ViewInvitesButton;
	public Button InviteFriendsButton;
	public Button BackButton;
	public Button AchievementButton;
	public Button RatingButton;

	/// <summary>
	/// Index of the panel shown now; the back button steps down from it.
	/// </summary>
	int currentButtonsLevel = 0;


	void ShowButtons(int num)
	{
        ShowOtherButtons(num == 0);
        currentButtonsLevel = num;
        for (int a = 0; a < MenuButtons.Length; a++)
        {
            MenuButtons[a].SetActive(a == num);
        }
        
		GameController.instance.scene.livesPanel.gameObject.SetActive(num == 2);
	}
	public void ShowMain()
	{
		ShowButtons(0);
	}
	public void ShowOnline()
	{
		ShowButtons(2);
	}
	
	void ShowOtherButtons(bool state)
	{
		soundToggle.SetActive(state);
		BackButton.gameObject.SetActive(!state);
	}
	void Start()
	{


		PlayButton.onClick.AddListener(() =>
		{
			ShowButtons(1);
		});

		// Online is reachable only after authentication; otherwise the click starts authentication
		// and the menu stays on its current level.
		OnlineButton.onClick.AddListener(() =>
		{
			if (GameController.instance.UserAuthenticated.Value)
			{
                Analytics.CustomEvent("OnlineButton", new Dictionary<string, object>());
				ShowButtons(2);
			}
			else
			{
				GameController.instance.Autentificate();
			}
		});

		OfflineButton.onClick.AddListener(() =>
		{
			GameController.instance.StartOfflineGame();
            Analytics.CustomEvent("OfflineButton", new Dictionary<string, object>());
        });

		FastMatchButton.onClick.AddListener(() =>
		{
			GameController.instance.StartQuickGame();
            Analytics.CustomEvent("FastMatchButton", new Dictionary<string, object>());
        });

		ViewInvitesButton.onClick.AddListener(() =>
		{
			GameController.instance.ShowInvites();
            Analytics.CustomEvent("ViewInvitesButton", new Dictionary<string, object>());
        });

		InviteFriendsButton.onClick.AddListener(() =>
		{
			GameController.instance.InviteFriends();
            Analytics.CustomEvent("InviteFriendsButton", new Dictionary<string, object>());
        });

		BackButton.onClick.AddListener(() =>
		{
			// Goes back one level and stops at 0, so pressing back on level 1 returns to the main
			// panel.
			ShowButtons(Mathf.Clamp(currentButtonsLevel - 1, 0, MenuButtons.Length));
		});
		RatingButton.onClick.AddListener(() =>
		{
			GameController.instance.ShowRatings();
		});
		AchievementButton.onClick.AddListener(() =>
		{
			GameController.instance.ShowAchievements();

			
		});

	}




	
}
