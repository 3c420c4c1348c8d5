/*
 * End-to-end tests of online matches. The test drives the game through UI taps while a FarSide
 * listener plays the opposing copy through its own RealTimeClient. The constructor points
 * PLAYGAMES_ROOM at a loopback port the operating system reports as free. Connect brings both
 * copies to the skin screen: first the game waits in the room, then the far side creates a quick
 * game. Fight then exchanges skins. Until polls the game with Run for up to ten seconds, and
 * Dispose makes the far side leave before the base teardown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi.RealTime;
using Xunit;

// The other copy of the game in the room, played by the test: it attacks with 10 in every round.
class FarSide : RealTimeMultiplayerListener
{
    /// <summary>
    /// The far side's own connection, separate from the game's, so the two copies talk over the
    /// room.
    /// </summary>
    public readonly RealTimeClient client = new RealTimeClient();
    /// <summary>
    /// Every message the far side receives, in arrival order; tests count and search it after the
    /// match.
    /// </summary>
    public readonly List<Message> got = new List<Message>();
    /// <summary>
    /// Set once the game's copy leaves; the pause test polls it.
    /// </summary>
    public bool left;

    public void Send(MessageType type, float power, bool status = false)
    {
        // The room holds two participants named p1 and p2, so the recipient is whichever id is not
        // its own; for example, self p2 sends to p1.
        string other = client.GetSelf().ParticipantId == "p1" ? "p2" : "p1";
        client.SendMessage(true, other, new Message(type) { power = power, status = status }.bytes);
    }

    public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
    {
        // Parsed and recorded before any reply, so got also holds the roundstart messages.
        var message = new Message(data);
        got.Add(message);
        if (message.type == MessageType.roundstart)
        {
            // The reply to every roundstart, whatever stamina the message offers.
            Send(MessageType.attack, 10);
        }
    }

    public void OnParticipantLeft(Participant participant)
    {
        left = true;
    }

    public void OnRoomSetupProgress(float percent)
    {
    }

    public void OnRoomConnected(bool success)
    {
    }

    public void OnLeftRoom()
    {
    }

    public void OnPeersConnected(string[] participantIds)
    {
    }

    public void OnPeersDisconnected(string[] participantIds)
    {
    }
}

public class OnlineTests : GameTest
{
    /// <summary>
    /// xUnit builds a new test class instance per test, so each test gets a fresh far side.
    /// </summary>
    readonly FarSide far = new FarSide();

    // A room of its own, so that other test runs on this machine can't join it.
    public OnlineTests()
    {
        // Port 0 lets the operating system choose a free port; the listener is stopped right
        // after, so the room can bind that port.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        Environment.SetEnvironmentVariable("PLAYGAMES_ROOM", "localhost:" + ((IPEndPoint)free.LocalEndpoint).Port);
        free.Stop();
    }

    void Until(Func<bool> done)
    {
        // Each pass sleeps 1 ms so network traffic can arrive, then advances the game by 0.25.
        for (var clock = Stopwatch.StartNew(); !done() && clock.ElapsedMilliseconds < 10000;)
        {
            Thread.Sleep(1);
            Run(0.25f);
        }
        // Checked again so that hitting the ten-second limit fails the test instead of returning
        // silently.
        Assert.True(done());
    }

    // The game waits in the room, the far side joins; both reach the skin screen.
    void Connect(Action waiting = null)
    {
        Start(player: "Ann");
        Tap("PlayButton");
        Tap("OnlineButton");
        Tap("FastMatchButton");
        // Runs after the taps but before the far side joins, so it can check the connecting
        // window.
        waiting?.Invoke();
        Until(() => log.ToString().Contains("waiting for a player at"));
        // The far side creates a quick game with one opponent as both minimum and maximum and
        // variant 0, once the game is already waiting.
        far.client.CreateQuickGame(1, 1, 0, far);
        // The far side must also have received a game message with status true, not just the game
        // showing skins.
        Until(() => Shown("Skin1") && far.got.Any(m => m.type == MessageType.game && m.status));
        Run(0.1f);
    }

    void Fight(Action waiting = null)
    {
        Connect(waiting);
        Tap("Skin1");
        // Skin 2 goes out as the message's power; the analytics line later reports skinNum=2.
        far.Send(MessageType.skin, 2);
        Until(() => Shown("AttackButton"));
    }

    [Fact]
    public void QuickMatchRoundsRunOnTimerUntilLossCostsEnergy()
    {
        Fight(() =>
        {
            Assert.True(Shown("ConnectionWindow"));
            Assert.Equal("Looking for an opponent 0", TextOf("WindowText"));
        });
        // No taps are made, so the attack button still showing after 10 and gone after 1.5 more
        // shows rounds advance on a timer.
        Run(10);
        Assert.True(Shown("AttackButton"));
        Run(1.5f);
        Assert.False(Shown("AttackButton"));
        Until(() => Shown("GameEndWindow"));
        Assert.Equal("You lose", TextOf("WindowText"));
        Assert.Equal(4, game.player.energy.Value);
        // Ten damage messages matching the ten defends and eleven turns in the analytics line.
        Assert.Equal(10, far.got.Count(m => m.type == MessageType.damage && m.power == 1 && !m.status));
        Assert.Contains(far.got, m => m.type == MessageType.win && m.status);
        Assert.Matches(@"Analytics: FightInfo \{fightTime=\d+, turns=11, skinNum=2, defendsCount=10, superAttacksCount=0, normalAttacksCount=0, sumPower=0, Winner=False\}", log.ToString());

        // The far side leaving after the result neither turns the loss into a win nor reports one.
        far.client.LeaveRoom();
        // Gives the leave time to reach the game before it is advanced.
        Thread.Sleep(200);
        Run(3);
        Assert.Contains("(p2) left the room", log.ToString());
        // A single FightInfo means the leave produced no second fight report.
        Assert.Single(Regex.Matches(log.ToString(), "FightInfo"));
        Assert.Equal("You lose", game.scene.GetWindow<GameEndWindow>("GameEndWindow").windowText.text);
        Assert.Equal(4, game.player.energy.Value);
        // No score file exists because a loss reports nothing.
        Assert.False(File.Exists(Path.Combine(dataPath, "playgames_Ann.txt")));
    }

    [Fact]
    public void FarSideLeavingMidMatchWinsItAndReportsScore()
    {
        Fight();
        Run(2);
        far.client.LeaveRoom();
        Until(() => Shown("GameEndWindow"));
        Assert.Equal("You win!", TextOf("WindowText"));
        // A leave mid-match counts as a win and writes a score of 1 under the leaderboard id.
        Assert.Contains("score\tYOUR_LEADERBOARD_ID\t1", File.ReadAllText(Path.Combine(dataPath, "playgames_Ann.txt")));
        Tap("RepeatButton");
        Assert.True(Shown("Skin1"));
    }

    // The far side waits for its invited friend; the game, as the joining copy, accepts from the inbox.
    [Fact]
    public void InvitedFriendAcceptingFromInboxStartsMatch()
    {
        Start(player: "Ann");
        // Here the far side waits first, so the game's copy joins instead of hosting.
        far.client.CreateWithInvitationScreen(1, 1, 0, far);
        Until(() => log.ToString().Contains("waiting for a player at"));
        Tap("PlayButton");
        Tap("OnlineButton");
        Tap("ViewInvitesButton");
        Until(() => game.isOnlineGame);
        Assert.False(game.gameState.me.isHost);
        // The far side, as host, sends the game message itself; only then is the skin screen
        // expected.
        far.Send(MessageType.game, 0, true);
        Until(() => Shown("Skin1"));
    }

    // Paused while the round's damage and next roundstart still wait in the queue: the match is dropped with them.
    [Fact]
    public void AppPausedInOnlineMatchGoesToMenuAndLeavesRoom()
    {
        Fight();
        Tap("AttackButton");
        // The attack leaves messages queued at the moment of the pause.
        Assert.NotEmpty(game.receivedMessages);
        UnityEngine.Engine.Pause(true);
        Until(() => far.left);
        Assert.True(Shown("PlayButton"));
        UnityEngine.Engine.Pause(false);
        Run(2);
        Tap("PlayButton");
        Tap("OfflineButton");
        Tap("Skin0");
        Run(3);
        Assert.True(Shown("AttackButton"));
        // An offline match right after the resume shows the default name, so nothing of the
        // dropped online match carries over.
        Assert.Equal("You", Find("LeftPlayerName").GetComponent<UnityEngine.UI.Text>().text);
    }

    public override void Dispose()
    {
        // Leaves before base teardown so the room does not keep a participant from this test.
        far.client.LeaveRoom();
        base.Dispose();
    }
}
