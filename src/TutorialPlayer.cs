/*
 * Runs a tutorial scenario over the game screen one task at a time, each task a coroutine that the
 * main loop waits on. Highlight steps lift a game control under tutorNode, draw a contour around
 * it and show a hint in textNode. They then wait for the player's input or a timer and put the
 * control back at its recorded sibling index. Waits count emissions of UniRx subjects such as the
 * slider's pointer-up and the attack button's events. After the last task, both attack kinds and
 * the slider are re-enabled, the overlay is hidden and onFinish is called.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using System;
public class TutorialPlayer : MonoBehaviour
{
    public GameController game;
    public SceneController scene;

    public GameObject tutorNode;
    GameObject trnsprntBlock;
    GameObject blackBlock;

    public Text textNode;

    List<Message> tutorGameScenario;

    RectTransform viewToHit;

    public bool blockRayCast;
    public bool pressed;
    public RectTransform Arrows;
    public RectTransform ButtonContour;
    public RectTransform SliderContour;
    public RectTransform PoweerContour;
    int currentTimes;
    bool blink;
    void Awake()
    {
        // Looked up once by child name; WaitForTap listens to the PopupLayer on this object.
        blackBlock = tutorNode.transform.FindChild("Black").gameObject;
    }

    public Coroutine Play(TutorialScenario scenario, Action onFinish)
    {
        blockRayCast = true;
        tutorNode.gameObject.SetActive(true);
        // Returning the Coroutine lets a caller yield on it to wait for the whole tutorial.
        return StartCoroutine(StartPlay(scenario,onFinish));
    }

    List<Message> createGame()
    {
        var list = new List<Message>();
        var message = new Message(MessageType.game);
        message.status = true;
        list.Add(message);

        message = new Message(MessageType.roundstart);
        message.status = true;
        return list;
    }

    IEnumerator StartPlay(TutorialScenario scenario, Action onFinish)
    {
        tutorNode.SetActive(true);

        game.StartTutorGame();


        foreach (var task in scenario.tasks)
        {
            // Every task starts 0.1 seconds after the previous one finished; a task type without a
            // case is passed over after that pause.
            yield return new WaitForSeconds(.1f);

            switch(task.type)
            {
                case TutorialTask.Type.message:
                    yield return StartCoroutine(PlayMessage(task.message, task.isBot));
                    break;
                case TutorialTask.Type.power:
                    yield return StartCoroutine(SetPower(task.messageText));
                    break;
                case TutorialTask.Type.press:
                    yield return StartCoroutine(PressButton(task.messageText, task.pause, task.super));
                    break;
                case TutorialTask.Type.damage:
                    yield return StartCoroutine(ShowDamage(task.messageText, task.pause));
                    break;
                case TutorialTask.Type.zero:
                    yield return StartCoroutine(SetZero(task.messageText));
                    break;
                case TutorialTask.Type.wait:
                    yield return StartCoroutine(WaitForEvent(scene.game.roundStarted));
                    break;

            }

            
        }

        scene.game.AttackButton.allowNormalAttack = true;
        scene.game.AttackButton.allowSuperAttack = true;

        scene.game.LeftSlider.slider.interactable = true;

        tutorNode.SetActive(false);
        if (onFinish != null)
            onFinish();
    }

    IEnumerator PlayMessage(Message msg, bool isBot)
    {
        yield return null;
        // The bot flag picks the enemy as sender, otherwise the local player.
        Player sender = (isBot) ? GameController.instance.gameState.enemy : GameController.instance.gameState.me;
        GameController.instance.AddMessageToQueue(msg, sender);
    }
    
    void ShowMessage(string messageText)
    {
        
        textNode.text = messageText;
    }

    void HideMessage()
    {

        textNode.text = string.Empty;
    }

    /// <summary>
    /// Runs for 0.5 seconds and passes time/timeTotal to Utils.EaseIn, with the two ends in swapped
    /// order for up and down. That fraction falls from 1 toward 0 (e.g. 0.8 after 0.1 seconds) and
    /// may end slightly below 0.
    /// </summary>
    IEnumerator FillContour(Image contour, bool up)
    {
        float timeTotal = .5f;
        float time = timeTotal;
        while (time > 0)
        {
            yield return null;
            time -= Time.deltaTime;
            if (up)
                contour.fillAmount = Utils.EaseIn(1f, 0f, time / timeTotal);
            else
                contour.fillAmount = Utils.EaseIn(0f, 1f, time / timeTotal);
        }
    }

    IEnumerator SetPower(string messageText)
    {
        scene.game.LeftSlider.slider.interactable = true;
        ShowMessage(messageText);
        // Remembering the sibling index lets the slider return to the same draw order when it is
        // moved back under the game screen.
        int sibling_index = scene.game.LeftSlider.transform.GetSiblingIndex();
        scene.game.LeftSlider.transform.SetParent(tutorNode.transform);

        // The value is set to 2 before minValue is raised; with minValue 2, ValueChangeCheck keeps
        // every drag at 2 or above until minValue is reset to 0 at the end.
        scene.game.LeftSlider.slider.value = 2;
        scene.game.LeftSlider.minValue = 2;

        SliderContour.gameObject.SetActive(true);
        // Parented to the handle, the contour follows it as the player drags.
        SliderContour.transform.SetParent(scene.game.LeftSlider.slider.handleRect);
        SliderContour.transform.localPosition = Vector2.zero;

        yield return FillContour(SliderContour.GetComponent<Image>(), true);
        for (int i = 0; i < SliderContour.childCount; i++)
        {
            SliderContour.GetChild(i).gameObject.SetActive(true);
        }
        // The step advances on the first pointer release, whatever value the slider then holds.
        yield return WaitForEvent(scene.game.LeftSlider.onPointerUp);

        scene.game.LeftSlider.slider.interactable = false;

        HideMessage();

        scene.game.LeftSlider.transform.SetParent(scene.game.transform);
        scene.game.LeftSlider.transform.SetSiblingIndex(sibling_index);
        for (int i = 0; i < SliderContour.childCount; i++)
        {
            SliderContour.GetChild(i).gameObject.SetActive(false);
        }
        yield return FillContour(SliderContour.GetComponent<Image>(), false);
        SliderContour.transform.SetParent(tutorNode.transform);
        SliderContour.gameObject.SetActive(false);

        scene.game.LeftSlider.minValue = 0;
    }

    IEnumerator SetZero(string messageText)
    {
        scene.game.LeftSlider.slider.interactable = true;
        ShowMessage(messageText);
        int sibling_index = scene.game.LeftSlider.transform.GetSiblingIndex();
        scene.game.LeftSlider.transform.SetParent(tutorNode.transform);

        SliderContour.gameObject.SetActive(true);
        SliderContour.transform.SetParent(scene.game.LeftSlider.slider.handleRect);
        SliderContour.transform.localPosition = Vector2.zero;
        yield return FillContour(SliderContour.GetComponent<Image>(), true);
        SliderContour.GetChild(1).gameObject.SetActive(true);

        // Starting from 4, the loop polls each frame until the value is exactly 0.
        // ValueChangeCheck sets any value at or below minValue to minValue, so with minValue 0,
        // reaching the left end counts.
        scene.game.LeftSlider.slider.value = 4;
        
        while (scene.game.LeftSlider.slider.value!=0)
        {
            yield return null;
        }

        scene.game.LeftSlider.slider.interactable = false;
        HideMessage();

        scene.game.LeftSlider.transform.SetParent(scene.game.transform);
        scene.game.LeftSlider.transform.SetSiblingIndex(sibling_index);

        yield return FillContour(SliderContour.GetComponent<Image>(), false);
        SliderContour.transform.SetParent(tutorNode.transform);
        SliderContour.GetChild(1).gameObject.SetActive(false);
        SliderContour.gameObject.SetActive(false);
    }


    IEnumerator PressButton(string messageText, bool pause, bool super = false)
    {
        // The pause flag is handed to GameController before the wait and stays set after this
        // step.
        GameController.instance.tutorial_pausing = pause;

        int sibling_index = scene.game.AttackButton.transform.GetSiblingIndex();
        scene.game.AttackButton.transform.SetParent(tutorNode.transform);

        ButtonContour.gameObject.SetActive(true);
        // As the last child of its parent, the contour draws over the siblings before it.
        ButtonContour.transform.SetAsLastSibling();
        yield return FillContour(ButtonContour.GetComponent<Image>(), true);
        ShowMessage(messageText);
        // Only the requested attack kind is allowed while waiting, so the other kind cannot
        // complete the step. These flags stay as set until the next press step or the end of the
        // scenario.
        scene.game.AttackButton.allowNormalAttack = !super;
        scene.game.AttackButton.allowSuperAttack = super;
        if(super)
        {
            yield return WaitForEvent(scene.game.AttackButton.superAttack);
        }
        else
        {
            yield return WaitForEvent(scene.game.AttackButton.normalAttack);
        }
        HideMessage();

        scene.game.AttackButton.transform.SetParent(scene.game.transform);
        scene.game.AttackButton.transform.SetSiblingIndex(sibling_index);

        yield return FillContour(ButtonContour.GetComponent<Image>(), false);
        ButtonContour.gameObject.SetActive(false);

    }

    IEnumerator ShowDamage(string messageText, bool pause)
    {
        ShowMessage(messageText);
        
        int sibling_index = scene.game.powerPanel.transform.GetSiblingIndex();
        scene.game.powerPanel.transform.SetParent(tutorNode.transform);

        PoweerContour.gameObject.SetActive(true);
        yield return FillContour(PoweerContour.GetComponent<Image>(), true);
        // The panel stays highlighted for two seconds with no input needed.
        yield return new WaitForSeconds(2f);

        HideMessage();
        scene.game.powerPanel.transform.SetParent(scene.game.transform);
        scene.game.powerPanel.transform.SetSiblingIndex(sibling_index);

        yield return FillContour(PoweerContour.GetComponent<Image>(), false);
        PoweerContour.gameObject.SetActive(false);

        // The pause flag is set only after the highlight is gone, and then the step holds for four
        // more seconds.
        GameController.instance.tutorial_pausing = pause;
        yield return new WaitForSeconds(4f);
    }

    IEnumerator WaitForEvent(Subject<Unit> e, int times = 1)
    {
        // currentTimes is one field for the whole player, so only one WaitForEvent can count at a
        // time; e.g. times 2 needs two emissions before the subscription is disposed.
        currentTimes = times;
        var subscribtion = e.Subscribe((_) =>
        {
            currentTimes--;
        });

        while(currentTimes>0)
        {
            yield return null;
        }
        subscribtion.Dispose();
        yield return null;
    }

    /// <summary>
    /// Counts one click on the Black node's PopupLayer, then clears blink.
    /// </summary>
    IEnumerator WaitForTap()
    {
        int c = 1;
        var subscribtion =  blackBlock.GetComponent<PopupLayer>().click.Subscribe((_) =>
        {
            c--;
        });

        while (c>0)
        {
            yield return null;
        }
        subscribtion.Dispose();

        blink = false;
        yield return null;
    }

}
