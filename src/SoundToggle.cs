/*
 * The button flips the player's sound flag. A subscription to that flag swaps the button sprite,
 * so the icon follows the flag's value.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class SoundToggle : MonoBehaviour
{
	public Button soundButton;
	public Sprite onSprite, offSprite;
	// Use this for initialization
	void Start ()
	{
		soundButton.onClick.AddListener (() =>
		{
			GameController.instance.player.sound.Value = !GameController.instance.player.sound.Value;
		});

		GameController.instance.player.sound.Subscribe (state => 
			{
				soundButton.image.sprite = state ? onSprite : offSprite;
			});

	
	}
	

}
