/*
 * End-to-end tests of the game through its scene: menus, tutorial, offline matches, sign-in, lives
 * and ads, saving, pausing, popups, texts and SDK messages. Each test starts from GameTest's fresh
 * engine and save folder. Small helpers read back the results: visible panels, button
 * interactability, sprite names, bar fills rounded to two places and heart sprites. PlayToEnd
 * repeats full-strength attacks until the end window appears, and on each round it checks that the
 * window shows exactly when a health bar is empty.
 */
using System;
using System.IO;
using System.Linq;
using Dordevel;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class JobTests : GameTest
{
    /// <summary>
    /// Names of the visible panels in this fixed order, joined by spaces; on the main menu it reads
    /// "MainButtons SoundToggle".
    /// </summary>
    static string Panels()
    {
        return string.Join(" ", new[] { "MainButtons", "PlayButtons", "OnlineButtons", "Lives", "BackButton", "SoundToggle" }.Where(Shown));
    }

    static bool Enabled(string name)
    {
        return Find(name).GetComponent<Button>().interactable;
    }

    static string SpriteOf(string name)
    {
        return Find(name).GetComponent<Image>().sprite.name;
    }

    /// <summary>
    /// Rounded to two places so fills compare with short literals: 0.90000004 reads as 0.9.
    /// </summary>
    static float Fill(string name)
    {
        return (float)Math.Round(Find(name).GetComponent<Image>().fillAmount, 2);
    }

    /// <summary>
    /// Sprite names of every Image in Hearts and below it, depth-first in child order.
    /// </summary>
    static string Hearts()
    {
        return string.Join(" ", Find("Hearts").GetComponentsInChildren<Image>().Select(h => h.sprite.name));
    }

    static void PlayToEnd()
    {
        // At most 40 rounds; if no end window appears by then, the loop just stops and the
        // caller's next assertion fails.
        for (int round = 0; round < 40 && !Shown("GameEndWindow"); round++)
        {
            Drag("LeftSlider", 10);
            Tap(Shown("SuperButton") ? "SuperButton" : "AttackButton");
            Run(5);
            // The product of the rounded fills is 0 only when one bar reads 0, and the end window
            // must show in exactly that case.
            Assert.Equal(Fill("LeftHealthBar") * Fill("RightHealthBar") == 0, Shown("GameEndWindow"));
        }
    }

    [Fact]
    public void Launch()
    {
        // Builds without Start, so there is no save: the player starts with five energy and sound
        // on.
        Environment.SetEnvironmentVariable("PLAYGAMES_PLAYER", "Ann");
        game = GameScene.Build();
        Run(0.5f);
        Assert.Equal("Play Achievements Rating Sign in", string.Join(" ", new[] { "PlayButton", "AchievementButton", "RatingButton", "OnlineButton" }.Select(TextOf)));
        Assert.False(Enabled("AchievementButton") || Enabled("RatingButton") || Shown("TutorNode"));
        Assert.Equal((5, true, "sound_on"), (game.player.energy.Value, game.player.sound.Value, SpriteOf("SoundToggle")));
        Run(1);
        Assert.Equal("Online", TextOf("OnlineButton"));
        Assert.True(Enabled("AchievementButton") && Enabled("RatingButton") && Shown("TutorNode"));
    }

    [Fact]
    public void TutorialPlaysToItsWin()
    {
        // Each hint follows a drag, a tap or a wait; tutor_1 comes back once, after the second
        // attack, before the super-attack step.
        Start(firstTime: true);
        Func<string, string> text = LocalizedText.LocalString;
        Run(1);
        Assert.Equal(text("tutor_1"), TextOf("TutorText"));
        Drag("LeftSlider", 6);
        Run(1.5f);
        Assert.Equal(text("tutor_2"), TextOf("TutorText"));
        Tap("AttackButton");
        Run(1);
        Assert.Equal(text("tutor_3"), TextOf("TutorText"));
        Run(7.5f);
        Assert.Equal(text("tutor_4"), TextOf("TutorText"));
        Drag("LeftSlider", 0);
        Run(1.5f);
        Assert.Equal(text("tutor_5"), TextOf("TutorText"));
        Tap("AttackButton");
        Run(4);
        Assert.Equal(text("tutor_1"), TextOf("TutorText"));
        Drag("LeftSlider", 5);
        Run(1.5f);
        Assert.Equal(text("tutor_6"), TextOf("TutorText"));
        Tap("SuperButton");
        Run(4);
        Assert.Equal("You win!", TextOf("GameEndWindow"));
        Assert.False(Shown("TutorNode") || Saved().persistent.firstTime);
    }

    [Fact]
    public void MenuLevels()
    {
        Start(player: "Ann");
        Assert.Equal("MainButtons SoundToggle", Panels());
        Tap("PlayButton");
        Assert.Equal("PlayButtons BackButton", Panels());
        Tap("OnlineButton");
        Assert.Equal("OnlineButtons Lives BackButton", Panels());
        Tap("BackButton");
        Assert.Equal("PlayButtons BackButton", Panels());
        Tap("BackButton");
        Assert.Equal("MainButtons SoundToggle", Panels());
    }

    [Fact]
    public void OfflineMatchAgainstBot()
    {
        // Seeds the stub's shared generator so the random parts of the match, and the exact fills
        // asserted below, repeat from run to run.
        UnityEngine.Random.InitState(7);
        StartOfflineMatch("Skin1");
        Assert.Equal(("fighter_1", "You"), (SpriteOf("LeftFighter"), TextOf("LeftPlayerName")));
        // Dragging to 10 sets the slider to 10 or to its lower maximum; one super attack then
        // takes the right bar to 0.9 and stamina to 0.1.
        Drag("LeftSlider", 10);
        Tap("SuperButton");
        Run(4);
        Assert.Equal((1f, 0.9f, 0.1f, false), (Fill("LeftHealthBar"), Fill("RightHealthBar"), Fill("StaminaBar"), Shown("SuperButton")));
        PlayToEnd();
        Assert.Equal(("You win!", 0f), (TextOf("GameEndWindow"), Fill("RightHealthBar")));
        Tap("RepeatButton");
        Run(1);
        Assert.True(Shown("ChooseSkin") && !Shown("GameEndWindow"));
        Tap("Skin2");
        Run(3);
        Assert.Equal((1f, 1f), (Fill("LeftHealthBar"), Fill("RightHealthBar")));
        PlayToEnd();
        Tap("MenuButton");
        Run(1);
        Assert.True(Shown("Menu") && !Shown("Game") && !Shown("GameEndWindow"));
    }

    [Fact]
    public void SignInFromOnlineButton()
    {
        Start();
        Assert.Equal("Sign in", TextOf("OnlineButton"));
        Assert.False(Enabled("AchievementButton") || Enabled("RatingButton"));
        // The player appears only after launch, so the game starts signed out; tapping
        // OnlineButton signs in and keeps the play panel instead of opening the online one.
        Environment.SetEnvironmentVariable("PLAYGAMES_PLAYER", "Ann");
        Tap("PlayButton");
        Tap("OnlineButton");
        Assert.Equal(("Online", "PlayButtons BackButton"), (TextOf("OnlineButton"), Panels()));
        Assert.True(Enabled("AchievementButton") && Enabled("RatingButton"));
    }

    [Fact]
    public void AchievementsAndLeaderboardScreens()
    {
        Start(player: "Ann");
        Tap("AchievementButton");
        Tap("RatingButton");
        Assert.Contains("PlayGames Achievements of Ann", log.ToString());
        Assert.Contains("PlayGames Leaderboard of Ann", log.ToString());
    }

    [Fact]
    public void LivesRechargeAndAd()
    {
        Start(energy: 1, player: "Ann");
        Tap("PlayButton");
        Tap("OnlineButton");
        Assert.Equal("heart_crossed heart_crossed heart_crossed heart_crossed heart", Hearts());
        game.MinusEnergy();
        Run(1.1f);
        // At zero energy the hearts hide and Recharge counts down in minutes and seconds; about a
        // second after the loss it reads 29:5x.
        Assert.False(Shown("Hearts"));
        Assert.Matches("^29:5[0-9]$", TextOf("Recharge"));
        Tap("FastMatchButton");
        Assert.Equal(LocalizedText.LocalString("no_energy"), TextOf("AdWindow"));
        Tap("AdButton");
        Run(1);
        Assert.Equal((1, false, true), (game.player.energy.Value, Shown("AdWindow"), Shown("Hearts")));
        game.MinusEnergy();
        // 1795 one-second frames leave energy at 0 and 10 more bring it to 1, so this recharge
        // lands 1795 to 1805 seconds after the loss.
        Run(1795, 1);
        Assert.Equal(0, game.player.energy.Value);
        Run(10, 1);
        Assert.Equal((1, true), (game.player.energy.Value, Shown("Hearts")));
    }

    [Fact]
    public void PauseSavesAndSchedulesRecharge()
    {
        Start(energy: 1);
        game.MinusEnergy();
        // Pausing saves at once and queues notification 10; resuming once the recharge time has
        // passed drops it and refills energy to 5, not by one.
        Engine.Pause(true);
        Assert.Equal(0, Saved().energy.Value);
        Assert.True(LocalNotification.Pending.ContainsKey(10));
        game.player.persistent.energyRechargeTime = DateTime.Now.AddSeconds(-1);
        Engine.Pause(false);
        Assert.Equal((false, 5), (LocalNotification.Pending.ContainsKey(10), game.player.energy.Value));
    }

    [Fact]
    public void QuitAndAutosave()
    {
        Start();
        var file = Path.Combine(dataPath, "player.dat");
        File.Delete(file);
        // 178 one-second frames write no file and one more does, so the autosave falls 178 to 179
        // seconds after Start returned.
        Run(178, 1);
        Assert.False(File.Exists(file));
        Run(1, 1);
        Assert.True(File.Exists(file));
        File.Delete(file);
        Tap("PlayButton");
        Tap("OfflineButton");
        Engine.Quit();
        Assert.Contains("Analytics: Quit {screen=choose}", log.ToString());
        Assert.True(File.Exists(file));
    }

    [Fact]
    public void SoundToggle()
    {
        Start();
        Tap("SoundToggle");
        Engine.Quit();
        Assert.Equal(("sound_off", false), (SpriteOf("SoundToggle"), Saved().sound.Value));
        Tap("SoundToggle");
        Assert.Equal("sound_on", SpriteOf("SoundToggle"));
    }

    [Fact]
    public void PauseWindowInMatch()
    {
        StartOfflineMatch("Skin0");
        Tap("PauseButton");
        Assert.True(Shown("PauseWindow"));
        int closes = 0;
        // CloseButton and the pause menu's QuitButton each emit closeEvent once, so the UniRx
        // subscription counts 2.
        game.scene.GetWindow<PopupWindow>("PauseWindow").closeEvent.Subscribe(_ => closes++);
        Tap("CloseButton");
        Assert.False(Shown("PauseWindow"));
        Tap("PauseButton");
        Tap("QuitButton");
        Assert.True(Shown("Menu") && !Shown("Game") && !Shown("PauseWindow"));
        Assert.Contains("Analytics: DefeatButton", log.ToString());
        Assert.Equal(2, closes);
    }

    [Fact]
    public void PopupStackQueueAndFragileWindows()
    {
        Start();
        // The end window opens, then pause above it, then AdWindow is queued; pause gets the
        // higher sibling index and the queued window waits unshown.
        game.scene.ShowEndGameWindow(true);
        game.scene.ShowPauseWindow();
        game.scene.ShowWindowInQueue(game.scene.GetWindow<PopupWindow>("AdWindow"));
        Run(1);
        Assert.True(Find("PauseWindow").transform.GetSiblingIndex() > Find("GameEndWindow").transform.GetSiblingIndex());
        Assert.Equal((true, true, false), (Shown("GameEndWindow"), Shown("PauseWindow"), Shown("AdWindow")));
        // Two backdrop taps close the pause window but not the end window, and AdWindow is not
        // left showing.
        Tap("PopupLayer");
        Tap("PopupLayer");
        Assert.Equal((true, false, false), (Shown("GameEndWindow"), Shown("PauseWindow"), Shown("AdWindow")));
        Tap("MenuButton");
        Run(1);
        Assert.Equal((false, false), (Shown("GameEndWindow"), Shown("AdWindow")));
    }

    [Fact]
    public void RussianTextsAndUnknownId()
    {
        Environment.SetEnvironmentVariable("LANG", "ru_RU.UTF-8");
        Start();
        Assert.Equal(("Играть", "Войти"), (TextOf("PlayButton"), TextOf("OnlineButton")));
        // An unknown id gives "No " plus the id: "nothing" becomes "No nothing".
        Assert.Equal("No nothing", LocalizedText.LocalString("nothing"));
    }

    [Fact]
    public void AdSdkMessages()
    {
        Start();
        int closed = 0, buttons = 0, pushes = 0;
        Action onClosed = () => closed++, onButton = () => buttons++, onPush = () => pushes++;
        DordevelAds.AdClosed += onClosed;
        DordevelAds.ButtonLoaded += onButton;
        DordevelAds.PushReceived += onPush;
        Engine.SendMessage("DordevelAds", "MessageHandler", "ad_closed");
        Engine.SendMessage("DordevelAds", "MessageHandler", "ad_failed");
        Engine.SendMessage("DordevelAds", "ButtonReceiver", "{}");
        Engine.SendMessage("DordevelAds", "PushReceiver", "hello");
        // Detached before asserting so these static events carry no counters into later tests.
        DordevelAds.AdClosed -= onClosed;
        DordevelAds.ButtonLoaded -= onButton;
        DordevelAds.PushReceived -= onPush;
        Assert.Equal((1, 1, 1), (closed, buttons, pushes));
        Assert.Contains("ERROR: Unhandled message : ad_failed", log.ToString());
    }

    [Fact]
    public void NotificationManagerCancelsItsNotification()
    {
        Start();
        // Queues notification 0 directly; CancelAll on the NotificationManager of GameController
        // must remove it.
        LocalNotification.SendNotification(0, 60, "title", "text", new Color32(0, 0, 0, 255), true, true, true, "", LocalNotification.NotificationExecuteMode.Inexact);
        Find("GameController").GetComponent<NotificationManager>().CancelAll();
        Assert.False(LocalNotification.Pending.ContainsKey(0));
    }
}
