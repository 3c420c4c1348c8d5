/*
 * Shows either a row of heart icons or a timer panel, depending on the lives value. Update pushes
 * that value to the display on every frame.
 */
using UnityEngine;
using UnityEngine.UI;


public class LivesController : MonoBehaviour
{
	public Sprite heart_sprite;
	public Sprite heart_crossed_sprite;
	public GameObject lives_panel;
	public GameObject timer_panel;
	public int lives;
	public Text timerText;
	private Image[] hearts;
	// Use this for initialization
	void Start()
	{
		// The heart images are gathered only once, so hearts added under the panel later are not
		// drawn.
		hearts = lives_panel.GetComponentsInChildren<Image>();
	}

	public void SetLives()
	{
		SetLivesCount(lives);
	}


	public void SetLivesCount(int count)
	{
		if (count > 0)
		{
			lives_panel.SetActive(true);
			timer_panel.SetActive(false);
			foreach (Image l in hearts)
			{
				// Hearts nearer the start of the sibling order are crossed out first. With 5
				// hearts and count 3, indexes 0 and 1 give 5 and 4, both above 3, so they are
				// crossed, and indexes 2 to 4 stay full.
				l.sprite = (hearts.Length - l.transform.GetSiblingIndex() > count) ? heart_crossed_sprite : heart_sprite;
			}
		}
		else
		{
			// With zero or fewer lives the hearts are hidden and the timer panel is shown in their
			// place.
			lives_panel.SetActive(false);
			timer_panel.SetActive(true);
		}
	}


	void Update()
	{
		SetLives();
	}
}
