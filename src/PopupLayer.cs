/*
 * Turns each pointer click on its object into a click event with no payload.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;

public class PopupLayer : MonoBehaviour, IPointerClickHandler
{
	public Subject<Unit> click = new Subject<Unit>();

	public void OnPointerClick(PointerEventData eventData)
	{
		click.OnNext(Unit.Default);
	}
}
