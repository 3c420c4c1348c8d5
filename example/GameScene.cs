// The game's scene, built in code as the engine would load it: every component that the scripts reference,
// the fields that the scene sets, and the inspector wiring that no script makes. Built inactive, wired, then
// activated, so every Awake sees the whole scene. The tests build the same scene.
using Dordevel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the whole scene in code and returns its GameController. Window prefabs are registered
/// first, only as factories: no window object exists until the engine loads one of their four
/// paths.
/// </summary>
public static class GameScene
{
    public static GameController Build()
    {
        RegisterWindows();

        var canvas = new GameObject("Canvas");
        // Nodes added below keep their own active flag set, so switching the canvas on wakes each
        // of them except the ones hidden explicitly.
        canvas.SetActive(false);
        // Content holds the menu, lives, game and skin screens. The popup layer, controller,
        // tutorial, tutor and ads nodes are made later as the canvas's own children.
        var content = Node("Content", canvas);

        var scene = Node("Scene", canvas).AddComponent<SceneController>();
        scene.contentNode = content;
        scene.menu = BuildMenu(content);
        scene.livesPanel = BuildLives(content);
        // The game screen gets the scene only so its pause button can call ShowPauseWindow.
        scene.game = BuildGame(content, scene);
        scene.skin = BuildSkin(content);

        var layer = Node("PopupLayer", canvas);
        layer.AddComponent<CanvasGroup>();
        // The Image gives the layer a surface to receive pointer clicks, which PopupLayer passes
        // on as its click event; the CanvasGroup is left at its defaults.
        layer.AddComponent<Image>();
        layer.AddComponent<PopupLayer>();
        layer.SetActive(false);
        scene.popupLayer = layer.GetComponent<RectTransform>();

        var controllerNode = Node("GameController", canvas);
        var controller = controllerNode.AddComponent<GameController>();
        controller.scene = scene;
        // VersusListener, AdsController and NotificationManager share the controller's node; the
        // notification manager is not stored in any field here.
        controller.vsListener = controllerNode.AddComponent<VersusListener>();
        controller.adscontrol = controllerNode.AddComponent<AdsController>();
        controllerNode.AddComponent<NotificationManager>();
        // Built last because the tutorial needs both the controller and the scene.
        controller.tutorial = BuildTutorial(canvas, controller, scene);

        // Not stored anywhere: AdWindow calls the static DordevelAds.ShowAd and AdsController
        // listens to the static AdClosed event.
        Node("DordevelAds", canvas).AddComponent<DordevelAds>();

        // Nodes whose own flag was cleared above, such as the hidden menu groups, the lives, game
        // and skin screens, the popup layer and the tutor node, stay inactive after this.
        canvas.SetActive(true);
        return controller;
    }

    /// <summary>
    /// Labels built with a null id get no LocalizedText, so userName, RoomStatus and the online
    /// button's text stay empty until code writes them.
    /// </summary>
    static MenuScreenController BuildMenu(GameObject content)
    {
        var node = Node("Menu", content);
        var menu = node.AddComponent<MenuScreenController>();
        menu.userName = Label("UserName", node, null);
        menu.RoomStatus = Label("RoomStatus", node, null);
        menu.RoomProgressBar = Node("RoomProgressBar", node).AddComponent<Image>();
        var main = Node("MainButtons", node);
        menu.PlayButton = MakeButton("PlayButton", main, "play");
        menu.AchievementButton = MakeButton("AchievementButton", main, "achievements");
        menu.RatingButton = MakeButton("RatingButton", main, "rating");
        var play = Node("PlayButtons", node);
        menu.OnlineButton = MakeButton("OnlineButton", play, null);
        menu.OfflineButton = MakeButton("OfflineButton", play, "offline");
        var online = Node("OnlineButtons", node);
        menu.FastMatchButton = MakeButton("FastMatchButton", online, "fast_match");
        menu.InviteFriendsButton = MakeButton("InviteFriendsButton", online, "invite_friends");
        menu.ViewInvitesButton = MakeButton("ViewInvitesButton", online, "view_invites");
        menu.MenuButtons = new GameObject[] { main, play, online };
        play.SetActive(false);
        online.SetActive(false);

        var sound = MakeButton("SoundToggle", node, null);
        var toggle = sound.gameObject.AddComponent<SoundToggle>();
        toggle.soundButton = sound;
        // Each sprite carries only a name, which is what Program's show prints for an image.
        toggle.onSprite = new Sprite { name = "sound_on" };
        toggle.offSprite = new Sprite { name = "sound_off" };
        menu.soundToggle = sound.gameObject;
        menu.BackButton = MakeButton("BackButton", node, "back");
        menu.BackButton.gameObject.SetActive(false);
        return menu;
    }

    static LivesController BuildLives(GameObject content)
    {
        var node = Node("Lives", content);
        var lives = node.AddComponent<LivesController>();
        lives.heart_sprite = new Sprite { name = "heart" };
        lives.heart_crossed_sprite = new Sprite { name = "heart_crossed" };
        lives.lives_panel = Node("Hearts", node);
        // Five plain heart images go under Hearts and are not stored in any field; they are
        // reachable only as children of lives_panel.
        for (int i = 0; i < 5; i++)
        {
            Node("Heart", lives.lives_panel).AddComponent<Image>();
        }
        lives.timer_panel = Node("Recharge", node);
        lives.timerText = Label("TimerText", lives.timer_panel, null);
        node.SetActive(false);
        return lives;
    }

    static GameScreenController BuildGame(GameObject content, SceneController scene)
    {
        var node = Node("Game", content);
        var game = node.AddComponent<GameScreenController>();
        game.LeftPlayerName = Label("LeftPlayerName", node, null);
        game.RightPlayerName = Label("RightPlayerName", node, null);
        game.LeftHealthBar = Bar("LeftHealthBar", node);
        game.RightHealthBar = Bar("RightHealthBar", node);
        game.timerText = Label("TimerText", node, null);
        // false makes the player's slider, interactive and with a stamina bar and a release hook;
        // the right slider is the enemy's and stays read-only.
        game.LeftSlider = MakeSlider("LeftSlider", node, false);
        game.RightSlider = MakeSlider("RightSlider", node, true);
        game.LeftFighter = Fighter("LeftFighter", node);
        game.RightFighter = Fighter("RightFighter", node);

        var panelNode = Node("PowerPanel", node);
        var panel = panelNode.AddComponent<PowerPanel>();
        panel.leftSmallCircle = Circle("LeftSmallCircle", panelNode);
        panel.leftBigCircle = Circle("LeftBigCircle", panelNode);
        panel.rightSmallCircle = Circle("RightSmallCircle", panelNode);
        panel.rightBigCircle = Circle("RightBigCircle", panelNode);
        panel.leftSuper_ru = Label("LeftSuper_ru", panelNode, "super").gameObject;
        panel.leftSuper_en = Label("LeftSuper_en", panelNode, "super").gameObject;
        panel.rightSuper_ru = Label("RightSuper_ru", panelNode, "super").gameObject;
        panel.rightSuper_en = Label("RightSuper_en", panelNode, "super").gameObject;
        // Called directly while the canvas is still inactive, so it runs before any Awake or Start
        // on the panel.
        panel.HideAll();
        panelNode.SetActive(false);
        game.powerPanel = panel;

        var attack = MakeButton("AttackButton", node, "attack");
        game.AttackButton = attack.gameObject.AddComponent<AttackButtonController>();
        game.AttackButton.button = attack;
        // The super button is a child of the attack button; AttackButtonController shows it only
        // while hasSuperPower is true.
        game.AttackButton.superButton = MakeButton("SuperButton", attack.gameObject, "super");
        game.PauseButton = MakeButton("PauseButton", node, null);
        // The pause listener is wired here rather than by a script; it is the only button in the
        // scene given a listener at build time.
        game.PauseButton.onClick.AddListener(scene.ShowPauseWindow);
        game.superObject = Node("SuperObject", node);
        game.superToggle = game.superObject.AddComponent<Toggle>();
        node.SetActive(false);
        return game;
    }

    static ChooseSkinController BuildSkin(GameObject content)
    {
        var node = Node("ChooseSkin", content);
        var skin = node.AddComponent<ChooseSkinController>();
        Label("ChooseSkinTitle", node, "choose_skin");
        skin.skinButtons = new Button[4];
        for (int i = 0; i < 4; i++)
        {
            // The index is the skin number: tapping Skin2 calls ChooseSkin(2), and Fighter gives
            // each fighter four sprites, fighter_0 to fighter_3, which SetSkin indexes the same
            // way.
            skin.skinButtons[i] = MakeButton("Skin" + i, node, "name_" + i);
        }
        skin.backButton = MakeButton("SkinBackButton", node, "back");
        node.SetActive(false);
        return skin;
    }

    static TutorialPlayer BuildTutorial(GameObject canvas, GameController controller, SceneController scene)
    {
        var tutorial = Node("Tutorial", canvas).AddComponent<TutorialPlayer>();
        tutorial.game = controller;
        tutorial.scene = scene;
        var tutorNode = Node("TutorNode", canvas);
        tutorial.tutorNode = tutorNode;
        // Black holds an Image and its own PopupLayer, so clicks on it raise a click event
        // separate from the scene's popup layer.
        var black = Node("Black", tutorNode);
        black.AddComponent<Image>();
        black.AddComponent<PopupLayer>();
        tutorial.textNode = Label("TutorText", tutorNode, null);
        tutorial.Arrows = Node("Arrows", tutorNode).GetComponent<RectTransform>();
        tutorial.ButtonContour = Contour("ButtonContour", tutorNode);
        tutorial.SliderContour = Contour("SliderContour", tutorNode);
        Node("Finger", tutorial.SliderContour.gameObject).SetActive(false);
        Node("Arrow", tutorial.SliderContour.gameObject).SetActive(false);
        tutorial.PoweerContour = Contour("PowerContour", tutorNode);
        tutorNode.SetActive(false);
        return tutorial;
    }

    /// <summary>
    /// GameEnd, Ad and Connection windows get their button listeners from their Setup, which clears
    /// earlier ones first; the pause window's QuitButton is wired here to Quit.
    /// </summary>
    static void RegisterWindows()
    {
        Engine.RegisterPrefab("Prefabs/GameEndWindow", () =>
        {
            var node = Window("GameEndWindow", false);
            var window = node.AddComponent<GameEndWindow>();
            window.windowText = Label("WindowText", node, null);
            window.repeatButton = MakeButton("RepeatButton", node, "repeat");
            window.menuButton = MakeButton("MenuButton", node, "menu");
            return node;
        });
        Engine.RegisterPrefab("Prefabs/AdWindow", () =>
        {
            var node = Window("AdWindow", true);
            var window = node.AddComponent<AdWindow>();
            window.windowText = Label("WindowText", node, null);
            window.adButton = MakeButton("AdButton", node, "watch_ad");
            window.closeButton = MakeButton("CloseButton", node, "close");
            return node;
        });
        Engine.RegisterPrefab("Prefabs/PauseWindow", () =>
        {
            var node = Window("PauseWindow", true);
            var window = node.AddComponent<PauseWindow>();
            Label("WindowText", node, "pause");
            window.closeButton = MakeButton("CloseButton", node, "continue");
            MakeButton("QuitButton", node, "give_up").onClick.AddListener(window.Quit);
            return node;
        });
        Engine.RegisterPrefab("Prefabs/ConnectionWindow", () =>
        {
            var node = Window("ConnectionWindow", false);
            var window = node.AddComponent<ConnectWindow>();
            window.windowText = Label("WindowText", node, null);
            window.cancelButton = MakeButton("CancelButton", node, "cancel");
            return node;
        });
    }

    /// <summary>
    /// Every window is dimmed and modal; only fragile varies, true for the ad and pause windows and
    /// false for the game-end and connection windows. The Animator goes on before PopupWindow,
    /// which requires it for its show and hide triggers.
    /// </summary>
    static GameObject Window(string name, bool fragile)
    {
        var node = new GameObject(name);
        node.SetActive(false);
        node.AddComponent<Animator>();
        var popup = node.AddComponent<PopupWindow>();
        popup.dimmed = true;
        popup.modal = true;
        popup.fragile = fragile;
        return node;
    }

    /// <summary>
    /// Names are not unique: every button and circle has a child named Text, and Lives and Game
    /// each have a TimerText, so a name alone may not single out one node.
    /// </summary>
    static GameObject Node(string name, GameObject parent)
    {
        var node = new GameObject(name);
        node.transform.SetParent(parent.transform);
        return node;
    }

    /// <summary>
    /// A non-null stringId adds LocalizedText with that id, in its field sringId; null leaves a
    /// bare Text that only code fills.
    /// </summary>
    static Text Label(string name, GameObject parent, string stringId)
    {
        var text = Node(name, parent).AddComponent<Text>();
        if (stringId != null)
        {
            text.gameObject.AddComponent<LocalizedText>().sringId = stringId;
        }
        return text;
    }

    /// <summary>
    /// Every button is a node with an Image, a Button and a child label named Text; the node's name
    /// is what Program's tap looks up.
    /// </summary>
    static Button MakeButton(string name, GameObject parent, string stringId)
    {
        var node = Node(name, parent);
        node.AddComponent<Image>();
        var button = node.AddComponent<Button>();
        Label("Text", node, stringId);
        return button;
    }

    static ProgressBar Bar(string name, GameObject parent)
    {
        var node = Node(name, parent);
        node.AddComponent<Image>();
        return node.AddComponent<ProgressBar>();
    }

    static SliderControl MakeSlider(string name, GameObject parent, bool isEnemySlider)
    {
        var node = Node(name, parent);
        var control = node.AddComponent<SliderControl>();
        control.slider = node.AddComponent<Slider>();
        // With the default minimum of 0 the range is 0 to 10, which show prints as slider 0
        // (0..10).
        control.slider.maxValue = 10;
        control.slider.handleRect = Node("Handle", node).GetComponent<RectTransform>();
        control.isEnemySlider = isEnemySlider;
        control.powerText = Label("PowerText", node, null);
        // Only the player's slider is interactable, so Program's drag accepts it and refuses the
        // enemy's; its EventTrigger sends a pointer release to control.PointerUp.
        if (!isEnemySlider)
        {
            control.staminaBar = Bar("StaminaBar", node);
            control.slider.interactable = true;
            node.AddComponent<EventTrigger>().pointerUp.AddListener(control.PointerUp);
        }
        else
        {
            control.slider.interactable = false;
        }
        return control;
    }

    static FighterController Fighter(string name, GameObject parent)
    {
        var node = Node(name, parent);
        node.AddComponent<Animator>();
        var fighter = node.AddComponent<FighterController>();
        fighter.image = node.AddComponent<Image>();
        fighter.skins = new Sprite[4];
        for (int i = 0; i < 4; i++)
        {
            fighter.skins[i] = new Sprite { name = "fighter_" + i };
        }
        fighter.hitText = Label("Hit", node, null);
        // hit is the label's own node, so ShowHit and HideHit show or hide the same Text they
        // write the damage into.
        fighter.hit = fighter.hitText.gameObject;
        return fighter;
    }

    static GameObject Circle(string name, GameObject parent)
    {
        var node = Node(name, parent);
        node.AddComponent<Image>();
        Label("Text", node, null);
        return node;
    }

    static RectTransform Contour(string name, GameObject parent)
    {
        var node = Node(name, parent);
        // A fill of 0 leaves the contour empty; show prints it as image fill 0 while its node is
        // active.
        node.AddComponent<Image>().fillAmount = 0;
        node.SetActive(false);
        return node.GetComponent<RectTransform>();
    }
}
