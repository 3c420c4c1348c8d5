/*
 * Displays the result of one exchange between a left and a right side. The winner's power value
 * goes in a big circle and the loser's in a small one, and a draw shows both small. ShowAttack
 * resets every element through HideAll and then picks a layout. Super flags take priority over the
 * numbers. Each super banner appears in Russian or English depending on LocalizedText.isRussian.
 */
using UnityEngine;

public class PowerPanel : MonoBehaviour
{
	public GameObject leftSmallCircle;
	public GameObject leftBigCircle;
	public GameObject rightSmallCircle;
	public GameObject rightBigCircle;

	public GameObject leftSuper_ru;
	public GameObject leftSuper_en;
	public GameObject rightSuper_ru;
	public GameObject rightSuper_en;

	public void HideAll ()
	{
		leftSmallCircle.SetActive (false);
		leftBigCircle.SetActive (false);
		rightBigCircle.SetActive (false);
		rightSmallCircle.SetActive (false);
		leftSuper_ru.SetActive (false);
		leftSuper_en.SetActive (false);
		rightSuper_ru.SetActive (false);
		rightSuper_en.SetActive (false);
	}

	public void ShowLeftSuper (bool state)
	{
		if (LocalizedText.isRussian)
			leftSuper_ru.SetActive (state);
		else
			leftSuper_en.SetActive (state);
	}

	public void ShowRightSuper (bool state)
	{
		if (LocalizedText.isRussian)
			rightSuper_ru.SetActive (state);
		else
			rightSuper_en.SetActive (state);
	}

	public void ShowAttack (float left, float right, bool leftsuper, bool rightsuper)
	{
		// Clearing first stops elements from an earlier call from staying visible next to the new
		// layout.
		HideAll ();

		// A super on either side decides the result whatever the values: left=2, right=9 with only
		// leftsuper still shows a left win.
		if (leftsuper || rightsuper)
		{
			if (leftsuper && !rightsuper)
			{
				ShowLeftSuper (true);
				ShowLeftWin (left, right);
				return;
			}
			else if (!leftsuper && rightsuper)
			{
				ShowRightSuper (true);
				ShowRightWin (left, right);
				return;
			}
			else if (leftsuper && rightsuper)
			{
				ShowRightSuper (true);
				ShowLeftSuper (true);
				ShowDraw (left, right);
				return;
			}
		}
		else
		{
			// With no super, the larger value wins, so left=5, right=3 shows a left win.
			if (left > right)
			{
				ShowLeftWin (left, right);
				return;
			}
			else if (left < right)
			{
				ShowRightWin (left, right);
				return;
			}
			else if (left == right)
			{
				ShowDraw (left, right);
				return;
			}
		}
	}

	void ShowLeftWin (float left, float right)
	{
		leftBigCircle.SetActive (true);
		// The value is written into the first Text found under the circle as float.ToString, so
		// 10f shows as "10".
		leftBigCircle.GetComponentInChildren<UnityEngine.UI.Text> ().text = left.ToString ();
		rightSmallCircle.SetActive (true);
		rightSmallCircle.GetComponentInChildren<UnityEngine.UI.Text> ().text = right.ToString ();
	}

	void ShowRightWin (float left, float right)
	{
		leftSmallCircle.SetActive (true);
		leftSmallCircle.GetComponentInChildren<UnityEngine.UI.Text> ().text = left.ToString ();
		rightBigCircle.SetActive (true);
		rightBigCircle.GetComponentInChildren<UnityEngine.UI.Text> ().text = right.ToString ();
	}

	void ShowDraw (float left, float right)
	{
		leftSmallCircle.SetActive (true);
		leftSmallCircle.GetComponentInChildren<UnityEngine.UI.Text> ().text = left.ToString ();
		rightSmallCircle.SetActive (true);
		rightSmallCircle.GetComponentInChildren<UnityEngine.UI.Text> ().text = right.ToString ();
	}
}
