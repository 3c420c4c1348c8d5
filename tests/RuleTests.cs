/*
 * Tests of game rules, driven mostly through the game object rather than taps. They cover
 * per-round damage and stamina, super-attack cooldown and match end, the bot's replies, and the
 * message byte format. UI behaviour covered includes slider clamping, hearts, the power panel and
 * the window stack. Also tested are achievement reports, energy recharge, saving and localized
 * text. Match starts an offline match with Skin1. Round feeds both attacks, the enemy's first, and
 * each test then reads the resulting state and the messages collected in game.receivedMessages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RuleTests : GameTest
{
    void Match()
    {
        StartOfflineMatch("Skin1");
        // skinsChosed must be true and the attack button shown before any Round call.
        Assert.True(game.skinsChosed && Shown("AttackButton"));
    }

    void Round(float me, bool meSuper, float enemy, bool enemySuper)
    {
        // After both attacks are given, the tests expect exactly one damage message, so one Round
        // resolves one round.
        game.Attack(game.gameState.enemy, enemy, enemySuper);
        game.Attack(game.gameState.me, me, meSuper);
    }

    [Theory]
    [InlineData(5f, false, 2f, false, 10f, 10, 9, 6f, 9f)]
    [InlineData(6f, false, 2f, false, 10f, 10, 8, 5f, 9f)]
    [InlineData(9f, false, 2f, false, 10f, 10, 7, 2f, 9f)]
    [InlineData(10f, false, 1f, false, 10f, 10, 6, 1f, 10f)]
    [InlineData(1f, false, 9f, false, 10f, 7, 10, 10f, 2f)]
    [InlineData(10f, false, 0f, false, 10f, 10, 9, 1f, 10f)]
    [InlineData(0f, false, 4f, false, 5f, 9, 10, 8f, 2f)]
    [InlineData(4f, false, 4f, false, 10f, 10, 10, 7f, 7f)]
    [InlineData(0f, false, 0f, false, 5f, 10, 10, 8f, 8f)]
    [InlineData(2f, true, 9f, false, 10f, 10, 7, 9f, 2f)]
    [InlineData(8f, false, 1f, true, 10f, 7, 10, 3f, 10f)]
    [InlineData(4f, true, 4f, false, 10f, 10, 9, 7f, 7f)]
    [InlineData(7f, true, 3f, true, 10f, 10, 8, 4f, 8f)]
    [InlineData(3f, true, 9f, true, 10f, 8, 10, 8f, 2f)]
    [InlineData(5f, true, 5f, true, 10f, 10, 10, 6f, 6f)]
    public void RoundDamageAndStamina(float me, bool meSuper, float enemy, bool enemySuper, float stamina,
        int meHealth, int enemyHealth, float meStamina, float enemyStamina)
    {
        Match();
        // Both sides get the same stamina so each row only varies the attacks; the two health
        // values are left as the match set them.
        game.gameState.me.stamina = game.gameState.enemy.stamina = stamina;
        // First row: me spends 5 of 10 and ends at 6, the enemy spends 2 of 10 and ends at 9, and
        // the enemy drops to 9 health while me stays at 10.
        Round(me, meSuper, enemy, enemySuper);
        Assert.Equal(meHealth, game.gameState.me.health);
        Assert.Equal(enemyHealth, game.gameState.enemy.health);
        Assert.Equal(meStamina, game.gameState.me.stamina, 3);
        Assert.Equal(enemyStamina, game.gameState.enemy.stamina, 3);
        var hit = game.receivedMessages.Single(m => m.message.type == MessageType.damage).message;
        // Every row leaves one side at 10, which is the starting health, so 20 minus both healths
        // is the total lost; for the first row that is 20 - 10 - 9 = 1.
        Assert.Equal(20 - meHealth - enemyHealth, hit.power);
        // Status is true exactly when the game's own player was hurt.
        Assert.Equal(meHealth < 10, hit.status);
    }

    [Fact]
    public void SuperCooldown()
    {
        Match();
        var expected = new[] { false, false, true, true };
        for (int round = 0; round < expected.Length; round++)
        {
            // Both sides use a super only in round 0, with 3 against 2 in every round.
            Round(3, round == 0, 2, round == 0);
            // Super is unavailable for the round it was used and the next one, then available
            // again from round 2 on.
            Assert.Equal(expected[round], game.gameState.me.superPower);
            Assert.Equal(expected[round], game.gameState.enemy.superPower);
            var start = game.receivedMessages.Last(m => m.message.type == MessageType.roundstart);
            // The roundstart message carries the same availability flag in its status.
            Assert.Equal(expected[round], start.message.status);
        }
    }

    [Theory]
    [InlineData(2, false, "win")]
    [InlineData(2, true, "lose")]
    [InlineData(4, false, null)]
    public void ZeroHealthLoses(int health, bool meHit, string text)
    {
        Match();
        game.gameState.me.health = game.gameState.enemy.health = health;
        // With meHit false, me attacks with 9 against 1, so the enemy takes the hit; meHit true
        // swaps the powers.
        Round(meHit ? 1 : 9, false, meHit ? 9 : 1, false);
        // Gives the end window time to appear; at health 4 one hit leaves both sides alive and no
        // window shows.
        Run(6);
        Assert.Equal(text != null, Shown("GameEndWindow"));
        if (text != null)
        {
            Assert.Equal(LocalizedText.LocalString(text), Find("GameEndWindow").GetComponent<GameEndWindow>().windowText.text);
        }
    }

    [Fact]
    public void BotAnswers()
    {
        Start();
        var bot = new Bot();
        // The game is host and the bot is the enemy, so messages sent to the client reach the bot,
        // and its replies land in receivedMessages.
        game.gameState = new GameState { me = new Human { isHost = true }, enemy = bot };
        // A fixed seed keeps the bot's random choices the same on every run.
        UnityEngine.Random.InitState(5);
        var answers = new List<Message>();
        Func<Message, Message> ask = m =>
        {
            // Cleared first so each answer holds only the bot's reply; SingleOrDefault gives null
            // when it stays silent and fails if it replies twice.
            game.receivedMessages.Clear();
            game.gameState.SendToClient(m);
            Assert.All(game.receivedMessages, p => Assert.Same(bot, p.sender));
            return game.receivedMessages.Select(p => p.message).SingleOrDefault();
        };
        int supers = 0;
        for (int i = 0; i < 200; i++)
        {
            // Stamina cycles 0, 0.9, 1.8 up to 9.9 (i = 11), then starts again.
            float stamina = i % 12 * 0.9f;
            bool allowed = i % 2 == 0;
            var a = ask(new Message(MessageType.roundstart) { power = stamina, status = allowed });
            Assert.Equal(MessageType.attack, a.type);
            // The bot never spends more than the offered stamina, allowing for float error.
            Assert.InRange(a.power, 0f, stamina + 1e-4f);
            // The power is always a multiple of 0.1.
            Assert.Equal(Math.Round(a.power, 1), a.power, 4);
            // A super is chosen only when the roundstart allows one.
            Assert.True(allowed || !a.status);
            supers += a.status ? 1 : 0;
        }
        // Half of the 200 rounds allow a super, so 30 to 70 supers means the bot uses it often but
        // not every time.
        Assert.InRange(supers, 30, 70);
        var skins = new HashSet<float>();
        for (int i = 0; i < 60; i++)
        {
            var s = ask(new Message(MessageType.game) { status = true });
            Assert.Equal(MessageType.skin, s.type);
            skins.Add(s.power);
        }
        // Over 60 game messages the bot picks every skin from 1 to 3 and nothing else.
        Assert.Equal(new HashSet<float> { 1, 2, 3 }, skins);
        foreach (MessageType type in new[] { MessageType.attack, MessageType.damage, MessageType.win, MessageType.skin })
        {
            // Only roundstart and game with status true get an answer; these types get none.
            Assert.Null(ask(new Message(type) { status = true, power = 3 }));
        }
        Assert.Null(ask(new Message(MessageType.game) { status = false }));
    }

    [Theory]
    [InlineData(MessageType.attack, true, 7.3f)]
    [InlineData(MessageType.skin, false, 3f)]
    [InlineData(MessageType.roundstart, true, 0f)]
    public void MessageBytesRoundTrip(MessageType type, bool status, float power)
    {
        byte[] bytes = new Message(type) { status = status, power = power }.bytes;
        // Type, status and power fit in 9 bytes, with the type in the first four.
        Assert.Equal(9, bytes.Length);
        // The type is read back in BitConverter's byte order.
        Assert.Equal((int)type, BitConverter.ToInt32(bytes, 0));
        var back = new Message(bytes);
        Assert.Equal(type, back.type);
        Assert.Equal(status, back.status);
        Assert.Equal(power, back.power);
    }

    [Fact]
    public void ShortMessageLogsError()
    {
        // Five bytes hold the type but too few for the rest.
        var message = new Message(new byte[] { 2, 0, 0, 0, 1 });
        // The type still decodes as attack, and the failure is logged rather than thrown.
        Assert.Equal(MessageType.attack, message.type);
        Assert.Contains("ERROR: Message deserialization error", log.ToString());
    }

    [Theory]
    [InlineData(2f, 5f, 7.3f, 5f, 4f, 4f)]
    [InlineData(2f, 5f, 3.46f, 3.5f, 3f, 3f)]
    [InlineData(2f, 5f, 1f, 2f, 5f, 2f)]
    [InlineData(0f, 10f, 4.44f, 4.4f, 10f, 4.4f)]
    public void SliderClampsAndRounds(float min, float max, float value, float shown, float cap, float capped)
    {
        Match();
        var control = game.scene.game.LeftSlider;
        control.minValue = min;
        control.SetMaxStamina(max);
        // For example, min 2 and max 5 with a drag to 7.3 shows 5; 3.46 rounds to 3.5; 1 rises to
        // the minimum 2.
        Drag("LeftSlider", value);
        Assert.Equal(shown, control.slider.value, 4);
        // The power label always mirrors the slider value's own ToString.
        Assert.Equal(control.slider.value.ToString(), control.powerText.text);
        // Lowering the max pulls a higher value down to it (5 becomes 4); raising it above the
        // value leaves the value as it was.
        control.SetMaxStamina(cap);
        Assert.Equal(capped, control.slider.value, 4);
        Assert.Equal(capped.ToString(), control.powerText.text);
    }

    [Theory]
    [InlineData(5, "ooooo")]
    [InlineData(3, "xxooo")]
    [InlineData(1, "xxxxo")]
    [InlineData(0, null)]
    public void HeartsCrossedForLives(int lives, string hearts)
    {
        Start();
        game.scene.menu.ShowOnline();
        Run(0.1f);
        game.scene.livesPanel.lives = lives;
        Run(0.1f);
        // Hearts and the Recharge panel are shown alternately: no lives hides the hearts.
        Assert.Equal(hearts != null, Shown("Hearts"));
        Assert.Equal(hearts == null, Shown("Recharge"));
        if (hearts != null)
        {
            var images = Find("Hearts").GetComponentsInChildren<Image>();
            // Hearts are read in order, a full heart as o and any other sprite as x; three lives
            // give xxooo.
            Assert.Equal(hearts, string.Concat(images.Select(i => i.sprite.name == "heart" ? "o" : "x")));
        }
    }

    [Theory]
    [InlineData(7f, 3f, false, false, "en", "LeftBigCircle 7,RightSmallCircle 3")]
    [InlineData(3f, 7f, false, false, "en", "LeftSmallCircle 3,RightBigCircle 7")]
    [InlineData(5f, 5f, false, false, "en", "LeftSmallCircle 5,RightSmallCircle 5")]
    [InlineData(3f, 10f, true, false, "en", "LeftBigCircle 3,RightSmallCircle 10,LeftSuper_en")]
    [InlineData(10f, 3f, false, true, "ru", "LeftSmallCircle 10,RightBigCircle 3,RightSuper_ru")]
    [InlineData(4f, 6f, true, true, "en", "LeftSmallCircle 4,RightSmallCircle 6,LeftSuper_en,RightSuper_en")]
    public void PowerPanelShowsResult(float left, float right, bool leftSuper, bool rightSuper, string lang, string shown)
    {
        Start();
        Environment.SetEnvironmentVariable("LANG", lang);
        var panel = game.scene.game.powerPanel;
        // A first call with every element active, so the second must also hide what it no longer
        // needs.
        panel.ShowAttack(9, 1, true, true);
        // The stronger attack gets the big circle and a tie gives two small ones, but a super
        // against a normal attack takes the big circle even when weaker (3 against 10).
        panel.ShowAttack(left, right, leftSuper, rightSuper);
        var parts = new List<string>();
        for (int i = 0; i < panel.transform.childCount; i++)
        {
            var child = panel.transform.GetChild(i).gameObject;
            if (child.activeSelf)
            {
                bool circle = child.name.EndsWith("Circle");
                // Circles report their number; other elements, such as the super labels, report
                // only a name ending in the LANG code.
                parts.Add(child.name + (circle ? " " + child.GetComponentInChildren<Text>().text : ""));
            }
        }
        Assert.Equal(shown, string.Join(",", parts));
    }

    [Theory]
    [InlineData(1, "progress 1 100|progress 2 0|steps 2 1")]
    [InlineData(80, "progress 12 100|progress 13 0|steps 13 80")]
    [InlineData(100, "progress 13 100|progress 14 0|steps 14 50")]
    [InlineData(200, "progress 14 100|progress 15 0|steps 15 40")]
    [InlineData(500, "progress 15 100|progress 16 0|steps 16 50")]
    [InlineData(1000, "progress 16 100")]
    [InlineData(1001, "")]
    [InlineData(3, "steps 2 1")]
    [InlineData(99, "steps 13 1")]
    [InlineData(102, "steps 14 1")]
    [InlineData(101, "")]
    [InlineData(205, "steps 15 1")]
    [InlineData(204, "")]
    [InlineData(510, "steps 16 1")]
    [InlineData(505, "")]
    public void AchievementsForScore(int score, string expected)
    {
        Start(player: "Ann");
        // Reports go to playgames_Ann.txt as tab-separated lines of kind, id and value.
        game.ReportAchievements(score);
        Run(0.5f);
        string file = Path.Combine(dataPath, "playgames_Ann.txt");
        var lines = File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        // The id prefix and suffix are stripped, so a line such as progress, ACHIEVEMENT_1_ID, 100
        // reads "progress 1 100".
        var entries = lines.Select(l => l.Split('\t')).Select(p => p[0] + " " + p[1].Replace("ACHIEVEMENT_", "").Replace("_ID", "") + " " + p[2]);
        // Sorted ordinally, so the expected strings list the entries in a fixed order.
        Assert.Equal(expected, string.Join("|", entries.OrderBy(e => e, StringComparer.Ordinal)));
    }

    [Fact]
    public void WindowStackAndQueue()
    {
        Start();
        var scene = game.scene;
        var pause = scene.GetWindow<PopupWindow>("PauseWindow");
        var ad = scene.GetWindow<PopupWindow>("AdWindow");
        var end = scene.GetWindow<PopupWindow>("GameEndWindow");
        scene.ShowWindow(pause);
        Run(0.5f);
        scene.ShowWindow(ad);
        Run(0.5f);
        Assert.Same(ad, scene.currentWindow);
        Assert.True(pause.shown && ad.shown);
        // The newer window sits one sibling above the older one, so it draws on top.
        Assert.Equal(pause.transform.GetSiblingIndex() + 1, ad.transform.GetSiblingIndex());
        // Queued behind the open windows, so closing it at once only logs that it is not shown.
        scene.ShowWindowInQueue(end);
        scene.CloseWindow(end);
        Assert.Contains("window is not shown", log.ToString());
        scene.CloseWindow(ad);
        Run(0.5f);
        // Closing the top window returns to the one below; the queued window stays hidden while
        // any window is open.
        Assert.Same(pause, scene.currentWindow);
        Assert.False(ad.gameObject.activeSelf);
        Assert.False(end.gameObject.activeSelf);
        scene.CloseWindow(pause);
        Run(1);
        // The queued window appears once the stack is empty, together with the popup layer.
        Assert.Same(end, scene.currentWindow);
        Assert.True(end.shown && Shown("PopupLayer"));
        scene.ShowWindow(pause);
        scene.ShowWindow(ad);
        // Switching screens closes every open or queued window and the popup layer.
        scene.ShowScreen(Screens.menu);
        Run(2);
        Assert.False(end.gameObject.activeSelf || pause.gameObject.activeSelf || ad.gameObject.activeSelf || Shown("PopupLayer"));
    }

    [Theory]
    [InlineData(false, null, 0, 1800)]
    [InlineData(false, -1, 5, 0)]
    [InlineData(false, 10, 0, 600)]
    [InlineData(true, -1, 5, 0)]
    [InlineData(true, 10, 0, 600)]
    public void EnergyRecharge(bool relaunch, int? minutesLeft, int energyOnReturn, int secondsToLife)
    {
        Start();
        Func<double> left = () => (game.player.persistent.energyRechargeTime - DateTime.Now).TotalSeconds;
        // Dropping energy to 0 starts a 30-minute recharge, hence the 1795 to 1800 second range.
        game.player.energy.Value = 0;
        Assert.InRange(left(), 1795, 1800);
        if (minutesLeft != null)
        {
            Engine.Pause(true);
            // Set while paused, so resuming, with or without a relaunch from the saved player,
            // must handle the new time: one minute in the past restores energy to 5.
            game.player.persistent.energyRechargeTime = DateTime.Now.AddMinutes(minutesLeft.Value);
            if (relaunch)
            {
                Save(game.player);
                Relaunch();
            }
            Engine.Pause(false);
        }
        Assert.Equal(energyOnReturn, game.player.energy.Value);
        if (secondsToLife > 0)
        {
            Assert.InRange(left(), secondsToLife - 5, secondsToLife);
            // With 600 seconds left, energy is still 0 five seconds early, is 1 after ten more,
            // and stays 1 after another 1800.
            Run(secondsToLife - 5, 1);
            Assert.Equal(0, game.player.energy.Value);
            Run(10, 1);
            Assert.Equal(1, game.player.energy.Value);
            Run(1800, 1);
            Assert.Equal(1, game.player.energy.Value);
        }
    }

    [Fact]
    public void SaveReadBack()
    {
        Start(energy: 2);
        game.player.sound.Value = false;
        // Pausing and resuming comes before Relaunch; the values are then read back as set (energy
        // 2, sound off).
        Engine.Pause(true);
        Engine.Pause(false);
        Relaunch();
        Assert.Equal(2, game.player.energy.Value);
        // firstTime reads back false after the relaunch.
        Assert.False(game.player.persistent.firstTime);
        var sound = Find("SoundToggle").GetComponent<Image>();
        Assert.Equal("sound_off", sound.sprite.name);
        game.player.sound.Value = true;
        game.player.energy.Value = 0;
        Assert.Equal("sound_on", sound.sprite.name);
        Assert.Equal(0, game.scene.livesPanel.lives);
        // Setting energy to 0 updates the lives panel and starts a fresh 30-minute recharge.
        Assert.InRange((game.player.persistent.energyRechargeTime - DateTime.Now).TotalMinutes, 29.9, 30);
    }

    [Theory]
    [InlineData("nope", "en", "No nope")]
    [InlineData(null, "ru", "No ")]
    [InlineData("back", "ru", "Назад")]
    [InlineData("back", "en", "Back")]
    public void LocalStringFallsBack(string id, string lang, string text)
    {
        Start();
        Environment.SetEnvironmentVariable("LANG", lang);
        // An unknown id comes back as "No " followed by the id, and a null id as "No " alone;
        // known ids follow LANG.
        Assert.Equal(text, LocalizedText.LocalString(id));
    }
}
