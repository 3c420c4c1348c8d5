/*
 * Keeps a slider's value between minValue and maxStamina, rounding in-range values to one decimal,
 * and shows the result in powerText; PointerUp raises onPointerUp for listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;

public class SliderControl : MonoBehaviour {

    public Slider slider;
    public ProgressBar staminaBar;
    public bool isEnemySlider;
    public float maxStamina;
    public float minValue;


    public Text powerText;

    public Subject<Unit> onPointerUp = new Subject<Unit>();

    public void SetMaxStamina(float stamina)
    {
        this.maxStamina = stamina;
        ValueChangeCheck(slider.value);
        if (!isEnemySlider)
            this.staminaBar.fillAmount = this.maxStamina / this.slider.maxValue;
    }

    public void SetMaxPower(float power)
    {

        this.slider.maxValue = power;
        this.SetMaxStamina(power);
    }

    

    public void PointerUp()
    {
        onPointerUp.OnNext(default(Unit));
    }

    // Use this for initialization
    void Start () {
        slider.onValueChanged.RemoveAllListeners();
        slider.onValueChanged.AddListener(delegate(float v)
        {
            this.ValueChangeCheck(v);

        });
    }

    public void ValueChangeCheck(float value)
    {
        // E.g. with minValue 0 and maxStamina 5, 3.27 becomes 3.3, 6 becomes 5, and 0 stays 0
        // through the minValue branch.
        if(value<this.maxStamina)
        {
            if(value>this.minValue)
            {
                slider.value = (float)Math.Round(value, 1);
            }
            else
            {
                slider.value = this.minValue;
            }
        }
        else
        {
            slider.value = this.maxStamina;
        }

        powerText.text = slider.value.ToString();
    }
}
