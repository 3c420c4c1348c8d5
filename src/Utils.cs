using UnityEngine;

public static class Utils
{
	// Gives `from` at t >= 1 and `to` at t <= 0, starting slowly as t goes down.
	public static float EaseIn(float to, float from, float t)
	{
		float progress = 1f - Mathf.Clamp01(t);
		return from + (to - from) * progress * progress;
	}

	public static void SetLocalPosToZero(this RectTransform rect)
	{
		rect.localPosition = Vector3.zero;
	}

	public static void FillTransform(this RectTransform rect)
	{
		rect.anchorMin = Vector2.zero;
		rect.anchorMax = new Vector2(1, 1);
		rect.offsetMin = Vector2.zero;
		rect.offsetMax = Vector2.zero;
		rect.localPosition = Vector3.zero;
	}
}
