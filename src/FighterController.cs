/*
 * Drives one fighter: SetSkin picks a sprite by number, Beat fires the beat trigger, and ShowHit
 * shows damage 12 as -12 until HideHit.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class FighterController : MonoBehaviour
{
	public Sprite[] skins;
	public Image image;
	public GameObject hit;
	public Text hitText;

	public void SetSkin(int num)
	{
		image.sprite = skins[num];
	}

	public void Beat()
	{
		GetComponent<Animator>().SetTrigger("beat");
	}

	public void ShowHit(int damage)
	{
		hitText.text = "-" + damage;
		hit.SetActive(true);
	}

	public void HideHit()
	{
		hit.SetActive(false);
	}
}
