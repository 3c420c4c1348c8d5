/*
 * Turns taps into normalAttack and superAttack events, dropped while the matching allow flag is
 * false; listeners attach in Start, so nothing fires before the component starts.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class AttackButtonController : MonoBehaviour
{
	public Button button;
	public Button superButton;
	public Subject<Unit> normalAttack = new Subject<Unit>();
	public Subject<Unit> superAttack = new Subject<Unit>();
	public ReactiveProperty<bool> hasSuperPower = new ReactiveProperty<bool>();
	// The tutorial allows only the attack it asks for.
	public bool allowNormalAttack = true;
	public bool allowSuperAttack = true;

	// Use this for initialization
	void Start()
	{
		button.onClick.AddListener(() =>
		{
			if (allowNormalAttack)
				normalAttack.OnNext(Unit.Default);
		});

		superButton.onClick.AddListener(() =>
		{
			if (allowSuperAttack)
				superAttack.OnNext(Unit.Default);
		});

		// ReactiveProperty sends its current value on subscribe, so the super button is hidden
		// from Start while hasSuperPower keeps its default false.
		hasSuperPower.Subscribe(s =>
		{
			superButton.gameObject.SetActive(s);
		});
	}
}
