/*
 * Animates a UI Image's fill. Setting fillAmount stops any running animation and starts a
 * coroutine that moves from the current fill toward the target over half a second using
 * Utils.EaseIn with the fraction of time left. Reading it returns the fill as it is now. Awake
 * must run first, because both paths use barImg.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ProgressBar : MonoBehaviour
{
	Image barImg;
    Coroutine currentCoroutine;

	public float fillAmount { set {
            if(currentCoroutine!=null)
                StopCoroutine(currentCoroutine);
            currentCoroutine = StartCoroutine(SetProgressBar(value)); 
        } get { return barImg.fillAmount; } }

	void Awake()
	{
		barImg = GetComponent<Image>();
	}

	IEnumerator SetProgressBar(float amount)
	{
		var prevFill = barImg.fillAmount;
		const float timeTotal = 0.5f;
		var time = timeTotal;

		while (time > 0f)
		{
			yield return null;
			time -= Time.deltaTime;
			barImg.fillAmount = Utils.EaseIn(amount, prevFill, time / timeTotal);
		}
	}
}
