/*
 * Holds per-window popup settings and state, with show and hide triggers on the required Animator.
 * Nothing in this file raises shownEvent or closeEvent.
 */
using UnityEngine;
using UniRx;

[RequireComponent(typeof(Animator))]
public class PopupWindow : MonoBehaviour
{
	public bool dimmed;
	public bool modal;
	public bool fragile;
	[HideInInspector]
	public SceneController scene;
	public bool shown;
	public Subject<Unit> shownEvent = new Subject<Unit>();
	public Subject<Unit> closeEvent = new Subject<Unit>();

	public void RunShowAnimation()
	{
		GetComponent<Animator>().SetTrigger("show");
	}

	public void RunHideAnimation()
	{
		GetComponent<Animator>().SetTrigger("hide");
	}
}
