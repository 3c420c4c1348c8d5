/*
 * Drives the in-match HUD: InitGame resets names, stamina sliders, health bars and fighter skins,
 * and wires the attack button's two streams to AttackPressed. A round then cycles through
 * ShowNewRound, the player's attack, ShowAttack and ShowDamage. Each Show method runs a coroutine
 * that holds GameController.instance.PlayingMessage true while its animation plays. The attack
 * button is hidden once an attack is sent and is shown again only at the end of
 * ShowDamageCoroutine.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class GameScreenController : MonoBehaviour
{


	public AttackButtonController AttackButton;
	public Button PauseButton;
	public SliderControl LeftSlider;
	public Text timerText;
	public ProgressBar LeftHealthBar;
	public Text LeftPlayerName;
	public SliderControl RightSlider;
	public PowerPanel powerPanel;
	public ProgressBar RightHealthBar;
	public Text RightPlayerName;
	public FighterController LeftFighter;
	public FighterController RightFighter;
	public Toggle superToggle;
	public GameObject superObject;
    /// <summary>
    /// Emits once per round, one second after ShowNewRound starts and after the sliders have been
    /// reset.
    /// </summary>
    public Subject<Unit> roundStarted = new Subject<Unit>();
    private ConnectionCollector connections=new ConnectionCollector();
	// Use this for initialization
	void Start()
	{
		
	}

    public void InitGame(string leftName, int leftSkin, string rightName, int rightSkin, float maxStamina)
    {
        LeftPlayerName.text = leftName;
        RightPlayerName.text = rightName; 
        LeftSlider.SetMaxPower(maxStamina);
        RightSlider.SetMaxPower(maxStamina);
		timerText.text = string.Empty;
		AttackButton.gameObject.SetActive(true);
		LeftHealthBar.fillAmount = 1;
		RightHealthBar.fillAmount = 1;
		LeftFighter.HideHit();
		LeftFighter.SetSkin(leftSkin);
		RightFighter.HideHit();
        RightFighter.SetSkin(rightSkin);
        // Drops the subscriptions from any earlier match first, so calling InitGame again does not
        // wire AttackPressed to the streams twice.
        connections.DisconnectAll();
        connections.add=AttackButton.superAttack.Subscribe(s => AttackPressed(true));
        connections.add=AttackButton.normalAttack.Subscribe(s => AttackPressed(false));
        
    }
	

    /// <summary>
    /// Sends the left slider's current value as this turn's power, then lowers the left stamina
    /// ceiling by the amount spent. For example, a maxStamina of 10 and a slider value of 4 leave a
    /// ceiling of 6.
    /// </summary>
    public void AttackPressed( bool super)
    {
        GameController.instance.AttackPressed(LeftSlider.slider.value, super);
        float pow = LeftSlider.maxStamina;
        LeftSlider.SetMaxStamina(pow- LeftSlider.slider.value);
        
        // Blocks a second attack in the same round; ShowDamageCoroutine turns the button back on.
        AttackButton.gameObject.SetActive(false);
    }

    public void ShowDamage(bool left,int damage)
	{
		StartCoroutine(ShowDamageCoroutine(left, damage));
    }

	public void ShowAttack(float left,float right, bool leftsuper, bool rightsuper)
    {
        StartCoroutine(ShowAttackCoroutine(left, right, leftsuper, rightsuper));
    }

	IEnumerator ShowAttackCoroutine(float left, float right, bool leftsuper, bool rightsuper)
	{
		GameController.instance.PlayingMessage = true;
        Debug.Log("Shw attack");
        RightSlider.slider.value = right;
		powerPanel.gameObject.SetActive(true);
		powerPanel.ShowAttack(left,right,leftsuper,rightsuper);
		LeftFighter.Beat();
		RightFighter.Beat();

		// Holds the attack display for as long as the tutorial is paused, then keeps it up for one
		// more second before hiding it.
		while (GameController.instance.tutorial_pausing)
		{
			yield return null;
		}
		yield return new WaitForSeconds(1f);
		powerPanel.gameObject.SetActive(false);
		powerPanel.HideAll();
		GameController.instance.PlayingMessage = false;
    }
	IEnumerator ShowDamageCoroutine(bool left, int damage)
	{
        GameController.instance.PlayingMessage = true;

        // With zero damage the hit animation and delay are skipped, and only the attack button and
        // the flag are restored.
        if (damage != 0)
		{
			if (left)
			{
				LeftFighter.ShowHit(damage);
				yield return new WaitForSeconds(1f);
				// A full bar is 1, so each damage point removes a tenth. Damage 3 on a full bar
				// leaves 0.7, and the clamp stops the bar at 0 instead of going negative.
				LeftHealthBar.fillAmount = Mathf.Clamp01(LeftHealthBar.fillAmount - (float)damage / 10);
			}
			else
			{
				RightFighter.ShowHit(damage);
				yield return new WaitForSeconds(1f);
				RightHealthBar.fillAmount = Mathf.Clamp01(RightHealthBar.fillAmount - (float)damage / 10);
			}
			if (left)
			{
				LeftFighter.HideHit();
			}
			else
			{
				RightFighter.HideHit();
			}
        }
        AttackButton.gameObject.SetActive(true);
        GameController.instance.PlayingMessage = false;
    }

	public void ShowNewRound(float stamina, bool super)
	{
		StartCoroutine(ShowNewRoundCoroutine(stamina, super));
	}

	IEnumerator ShowNewRoundCoroutine(float stamina, bool super)
	{
        GameController.instance.PlayingMessage = true;
        // The left slider goes back to its minimum before the new stamina ceiling is applied, so
        // no power carries over from the last round.
        LeftSlider.slider.value = LeftSlider.slider.minValue;
        LeftSlider.SetMaxStamina(stamina);
        AttackButton.hasSuperPower.Value = super;
        RightSlider.slider.value = 0;

        yield return new WaitForSeconds(1f);
        roundStarted.OnNext(Unit.Default);
        GameController.instance.PlayingMessage = false;
    }



}
