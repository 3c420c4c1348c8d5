/*
 * Switches the visible screen among four panels and runs a stack of popup windows over it,
 * animated one at a time by two coroutines. Show requests collect in windowsToShow and close
 * requests in windowsToRemove. Each coroutine drains its own list, and if the other one is running
 * when it starts, it waits for that one first. Windows are created once from prefabs and cached by
 * name, pushed on windowStack when shown, and the top of the stack becomes currentWindow. After
 * each change the shared popupLayer is dimmed, set to block input or not, and wired so a click on
 * it closes a fragile window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using System;

public class SceneController : MonoBehaviour {
    /// <summary>
    /// Set last in ShowScreen, so subscribers see the new value only after the panels have been
    /// switched.
    /// </summary>
    public ReactiveProperty<Screens> currentScreen = new ReactiveProperty<Screens>();
    public MenuScreenController menu;
    public GameScreenController game;
    public ChooseSkinController skin;
    public LivesController livesPanel;

    public RectTransform popupLayer;
    private bool blockRayCasts;
    public GameObject contentNode;

    /// <summary>
    /// Keyed by prefab name; one instance per name is reused across shows.
    /// </summary>
    Dictionary<string, GameObject> windowsCached = new Dictionary<string, GameObject>();
    List<PopupWindow> windowStack = new List<PopupWindow>();
    List<PopupWindow> windowsToShowInQueue = new List<PopupWindow>();

    List<PopupWindow> windowsToShow = new List<PopupWindow>();
    List<PopupWindow> windowsToRemove = new List<PopupWindow>();

    public ConnectWindow connectionWindow;
    public PopupWindow currentWindow;

    Coroutine showCoroutine;
    Coroutine closeCoroutine;

    IDisposable lastPopupLayerClickConnection;

    // Use this for initialization
    void Start () {

        ShowMenuScreen();

    }

    // Update is called once per frame
    void Update () {

    }

    public void HideAll()
    {
        livesPanel.gameObject.SetActive(false);
        menu.gameObject.SetActive(false);
        game.gameObject.SetActive(false);
        skin.gameObject.SetActive(false);
    }

    public void ShowScreen(Screens scr)
    {
        // Every panel is hidden first, so only the requested one stays active; a value outside the
        // three cases leaves all of them hidden.
        HideAll();
        switch(scr)
        {
            case Screens.menu:
                ShowMenuScreen();
                break;
            case Screens.game:
                ShowGameScreen();
                break;
            case Screens.choose:
                ShowSkinScreen();
                break;
        }
        currentScreen.Value = scr;
    }

    void ShowGameScreen()
    {
        game.gameObject.SetActive(true);
    }

    void ShowMenuScreen()
    {
        CloseAllWindows();

        menu.gameObject.SetActive(true);
    }

    void ShowSkinScreen()
    {
        skin.gameObject.SetActive(true);
    }

    public void ShowEndGameWindow(bool isWinner)
    {
        GameEndWindow window = GetWindow<GameEndWindow>("GameEndWindow");
        window.Setup(isWinner);
        
        ShowWindow(window.GetComponent<PopupWindow>());
    }

    public void ShowAdsWindow()
    {
        AdWindow window = GetWindow<AdWindow>("AdWindow");
        window.Setup();

        ShowWindow(window.GetComponent<PopupWindow>());
    }

    public void ShowPauseWindow()
    {
        PauseWindow window = this.GetWindow<PauseWindow>("PauseWindow");
        window.Setup();
        ShowWindow(window.GetComponent<PopupWindow>());
    }

    public void ShowConnectionWindow()
    {
        ConnectWindow window = this.GetWindow<ConnectWindow>("ConnectionWindow");
        window.Setup();

        ShowWindow(window.GetComponent<PopupWindow>());
        connectionWindow = window;
    }

    /// <summary>
    /// The prefab is loaded from Resources under Prefabs/ and instantiated only on the first
    /// request for a name. Later calls return the cached object, so initializer runs once per name
    /// while the callers' Setup runs on every show.
    /// </summary>
    public T GetWindow<T>(string name, Action<T> initializer = null)
        where T : Component
    {
        GameObject window = null;
        if (!windowsCached.TryGetValue(name, out window))
        {
            var prefab = Resources.Load("Prefabs/" + name);
            window = Instantiate(prefab) as GameObject;
            windowsCached[name] = window;
            if (initializer != null)
            {
                initializer(window.GetComponent<T>());
            }
        }

        return window.GetComponent<T>();
    }

    public void ShowWindow(PopupWindow window, bool content = false)
    {
        // The content flag is read only by the coroutine this call starts; a window added while a
        // run is in progress is placed using that run's flag.
        windowsToShow.Add(window);

        if (showCoroutine != null)
            return;

        showCoroutine = StartCoroutine(ShowCoroutine(content));
    }

    public void ShowWindowInQueue(PopupWindow window)
    {
        // With no current window the window is shown at once; otherwise CloseCoroutine shows the
        // first parked one when the last open window closes.
        if (currentWindow == null)
        {
            ShowWindow(window);
        }
        else
        {
            windowsToShowInQueue.Add(window);
        }
    }

    IEnumerator ShowCoroutine(bool content)
    {
        // Waiting for a running close means currentWindow and the stack already reflect the
        // finished close when the new window is placed.
        if (closeCoroutine != null)
            yield return closeCoroutine;

        while (windowsToShow.Count != 0)
        {
            // Index 0 is removed only after the animation wait, so requests are shown in arrival
            // order, one per 0.4 seconds.
            PopupWindow window = windowsToShow[0];

            window.gameObject.SetActive(true);
            popupLayer.gameObject.SetActive(true);

            if (!content)
            {
                // change parent so it will be above curren window
                window.transform.SetParent(popupLayer.parent);
                window.GetComponent<RectTransform>().SetLocalPosToZero();

                if (currentWindow != null)
                {
                    // Placing the new window right after the current one draws it on top; with no
                    // current window the offset from popupLayer grows with the stack count.
                    window.GetComponent<RectTransform>().SetSiblingIndex(currentWindow.GetComponent<RectTransform>().GetSiblingIndex() + 1);
                }
                else
                {
                    window.GetComponent<RectTransform>().SetSiblingIndex(popupLayer.GetComponent<RectTransform>().GetSiblingIndex() + windowStack.Count);
                }
            }
            else
            {
                window.transform.SetParent(contentNode.transform);
                window.GetComponent<RectTransform>().FillTransform();
            }

            popupLayer.GetComponent<CanvasGroup>().alpha = window.dimmed ? 0.3f : 0f;

            popupLayer.SetAsFirstSibling();

            window.scene = this;

            windowStack.Add(window);

            // The previous window's click subscription is dropped so a click during the show
            // animation cannot close the window underneath.
            if (lastPopupLayerClickConnection != null)
            {
                lastPopupLayerClickConnection.Dispose();
                lastPopupLayerClickConnection = null;
            }

            currentWindow = window;

            blockRayCasts = true;

            window.RunShowAnimation();

            yield return new WaitForSeconds(.4f);

            windowsToShow.Remove(window);

            AdjustPopupLayerToWindow(window);

            blockRayCasts = false;

            window.shown = true;

            window.shownEvent.OnNext(Unit.Default);
        }


        showCoroutine = null;
    }

    public void CloseWindow(PopupWindow window)
    {
        // Ignores windows that are not on the stack, and windows already closing.
        if (!windowStack.Contains(window) || windowsToRemove.Contains(window))
        {
            Debug.Log("window is not shown");
            return;
        }

        windowsToRemove.Add(window);

        if (closeCoroutine == null)
        {
            closeCoroutine = StartCoroutine(CloseCoroutine());
        }
    }

    IEnumerator CloseCoroutine()
    {
        // Waiting for the show run means a window requested before the close is fully shown,
        // stacked and announced before anything is hidden.
        if (showCoroutine != null)
            yield return showCoroutine;

        while (windowsToRemove.Count > 0)
        {
            PopupWindow window = windowsToRemove[0];

            blockRayCasts = true;

            window.RunHideAnimation();

            // closeEvent fires as the hide animation starts, 0.25 seconds before the window is
            // deactivated and taken off the stack.
            window.closeEvent.OnNext(Unit.Default);

            yield return new WaitForSeconds(.25f);

            // Removed only after the wait, so a second close of this window while it animates out is ignored.
            windowsToRemove.Remove(window);

            window.gameObject.SetActive(false);
            window.transform.SetParent(null);

            window.scene = null;
            window.shown = false;
            
            windowStack.Remove(window);
            
            blockRayCasts = false;

            // The window below becomes current; e.g. closing C from [A, B, C] makes B current and
            // rewires the popup layer to B.
            currentWindow = windowStack.Count > 0 ? windowStack[windowStack.Count - 1] : null;

            AdjustPopupLayerToWindow(currentWindow);
        }

        closeCoroutine = null;

        // A parked window is released only when no window remains open, and only one per close
        // run; the next is released after a later close empties the stack again.
        if(windowsToShowInQueue.Count>0 && currentWindow==null)
        {
            var w = windowsToShowInQueue[0];
            windowsToShowInQueue.Remove(w);
            ShowWindow(w);
        }
    }

    /// <summary>
    /// Called after every show and close: with no window the layer is hidden, otherwise it copies
    /// the window's modal and dimmed flags and replaces the single click subscription.
    /// </summary>
    void AdjustPopupLayerToWindow(PopupWindow window)
    {
        if (lastPopupLayerClickConnection != null)
        {
            lastPopupLayerClickConnection.Dispose();
            lastPopupLayerClickConnection = null;
        }

        if (window == null)
        {
            popupLayer.gameObject.SetActive(false);
            return;
        }

        popupLayer.GetComponent<CanvasGroup>().blocksRaycasts = window.modal;
        popupLayer.GetComponent<CanvasGroup>().alpha = window.dimmed ? 0.3f : 0f;
        popupLayer.SetAsFirstSibling();

        lastPopupLayerClickConnection = popupLayer.GetComponent<PopupLayer>().click.Subscribe((_) =>
        {
            if (window.fragile)
            {
                CloseWindow(window);
            }
        });
    }

    public void CloseCurrentWindow()
    {
        // With no current window this passes null, which is never on the stack, so CloseWindow
        // only logs it.
        CloseWindow(currentWindow);
    }

    public void CloseAllWindows()
    {
        // Windows waiting to be shown are dropped; one already animating in is on the stack and closes below.
        windowsToShow.Clear();
        windowsToShowInQueue.Clear();

        // Walking from the top puts the top window first in windowsToRemove, so windows hide from
        // topmost down; e.g. [A, B, C] closes C, then B, then A.
        for (int i = windowStack.Count - 1; i >= 0; i--)
        {
            CloseWindow(windowStack[i]);
        }
    }

}
