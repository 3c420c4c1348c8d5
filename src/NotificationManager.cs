/*
 * Holds a notification id and cancels that local notification through CancelAll.
 */
using UnityEngine;

public class NotificationManager : MonoBehaviour
{

	GameController gc;
	int id;
	string[] notifyReturnStrings = new string[] { };

	// Use this for initialization
	void Start()
	{

	}
	public void NotifyGetBackToGame(int time)
	{
	}

	public void CancelAll()
	{
		LocalNotification.CancelNotification(id);
	}
	
}
