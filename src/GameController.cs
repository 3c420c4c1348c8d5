/*
 * Runs a one-on-one fighting game in Unity. At startup it loads bundled static data and the saved
 * player, signs into Google Play Games, and then runs offline matches against a bot or real-time
 * online matches. Every game event is a Message queued in receivedMessages. A coroutine plays the
 * queue one entry at a time and routes each message type to a handler that updates the screens or
 * the shared gameState. The host side resolves each round in ComputeRound and sends damage,
 * roundstart and win messages back through gameState. Player energy is reactive: reaching zero
 * starts a recharge timer whose end time is kept in the saved player data, and an online win
 * reports score and achievements to Play Games.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using UniRx;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine.Analytics;

/// <summary>
/// One entry of the strings table in GameData. [Serializable] is required because the whole
/// GameData graph is read with BinaryFormatter.
/// </summary>
[Serializable]
public class LocalizedStrings
{
    public string string_id;
    public string string_ru;
    public string string_en;
}

/// <summary>
/// A score threshold paired with a Play Games achievement id. ReportAchievements expects
/// GameData.ach to be sorted by ascending score, because it stops at the first threshold above the
/// current score.
/// </summary>
[Serializable]
public class Achievement
{
    public int score;
    public string id;
}

/// <summary>
/// Static game content, deserialized once in Awake from the StaticData resource and kept in
/// gameStatic.
/// </summary>
[Serializable]
public class GameData
{
    public SerializableDictionary<string, LocalizedStrings> strings = new SerializableDictionary<string, LocalizedStrings>();
    public List<Achievement> ach = new List<Achievement>();
}


public class GameController : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake. ShowWinner and the LoadScoreFromGP callback reach state through it rather
    /// than through this.
    /// </summary>
    public static GameController instance;
    public SceneController scene;

    public PlayGamesPlatform gpgInstance;

    public VersusListener vsListener;
    /// <summary>
    /// FIFO queue of incoming game events. Only the head entry is ever played, and RemoveMessage
    /// drops it afterwards.
    /// </summary>
    public List<MessagePair> receivedMessages = new List<MessagePair>();

    public GameData gameStatic;
    [HideInInspector]
    public PlayerData player;

    public GameState gameState;
    public bool isOnlineGame = false;

    /// <summary>
    /// Set to false by PlayMessage and back to true by RemoveMessage, ShowWinner or an online
    /// pause. messagePlayer will not start the next entry while it is false.
    /// </summary>
    public bool MessagePlayed = true;
    /// <summary>
    /// Lets ComputeRound tell the first readiness check (both skins chosen) apart from real attack
    /// rounds.
    /// </summary>
    public bool skinsChosed = false;
    /// <summary>
    /// messagePlayer keeps the head entry in the queue for as long as this stays true.
    /// </summary>
    public bool PlayingMessage = false;

    /// <summary>
    /// Its subscription in Awake enables the achievement and rating buttons and relabels the online
    /// button.
    /// </summary>
    public ReactiveProperty<bool> UserAuthenticated = new ReactiveProperty<bool>();

    /// <summary>
    /// Holds the Awake subscriptions. It is cleared before re-subscribing so that a second Awake
    /// does not stack handlers.
    /// </summary>
    private ConnectionCollector connections = new ConnectionCollector();
    /// <summary>
    /// Holds the energy recharge timer and its per-second label updater. Both are dropped together
    /// once energy becomes non-zero.
    /// </summary>
    private ConnectionCollector timerConnections = new ConnectionCollector();
    /// <summary>
    /// Holds the binding from player.energy to the lives panel, rebuilt by
    /// ConnectPlayerDataToGameScreen.
    /// </summary>
    private ConnectionCollector playerConnections = new ConnectionCollector();

    /// <summary>
    /// Holds the per-round countdown. Damage, AttackPressed, StartRoundTimer and LeaveRoom clear it
    /// so that a stale timeout cannot fire an automatic attack.
    /// </summary>
    private ConnectionCollector roundTimer = new ConnectionCollector();


    //AD
    public int PlayerScore;

    public AdsController adscontrol;

    public TutorialPlayer tutorial;
    public bool tutorial_playing;
    public bool tutorial_pausing;
    public bool PLAY_TUTOR;

    /// <summary>
    /// True while a recharge countdown is running, so that a repeated zero-energy notification does
    /// not start a second timer.
    /// </summary>
    bool energyTimer;
    Coroutine messagePlayerCoroutine;

    void Awake()
    {
        // ReadPlayerFromDisk returns null both when no save file exists and when deserialization
        // fails, so either case starts from a fresh PlayerData.
        gameStatic = ReadGameDataFromDisk();

        PlayerData openedPlayer = ReadPlayerFromDisk();
        if (openedPlayer != null)
        {
            player = openedPlayer;
        }
        else
        {
            player = new PlayerData();
        }

        instance = this;
        connections.DisconnectAll();

        // Set before subscribing because a UniRx ReactiveProperty pushes its current value to each
        // new subscriber, so the menu starts in the signed-out layout.
        UserAuthenticated.Value = false;

        connections.add = UserAuthenticated.Subscribe(a =>
        {
            scene.menu.AchievementButton.interactable = a;
            scene.menu.RatingButton.interactable = a;
            if (a)
            {                
                scene.menu.OnlineButton.GetComponentInChildren<Text>().text = LocalizedText.LocalString("online");
            }
            else
            {
                scene.menu.OnlineButton.GetComponentInChildren<Text>().text = LocalizedText.LocalString("Autentificate");
            }

        });

        // Saves the player every 180 seconds for the lifetime of this object, in addition to the
        // saves on pause, quit and tutorial end.
        StartCoroutine(AutosaveCoroutine());
    }

    IEnumerator AutosaveCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(180);
            SavePlayerData();
        }
    }

    /// <summary>
    /// Reads from the bundled StaticData text asset, not from the persistent data folder. If the
    /// bytes don't hold a GameData, the as-cast yields null.
    /// </summary>
    public static GameData ReadGameDataFromDisk()
    {
        TextAsset staticRes = Resources.Load("StaticData") as TextAsset;
        MemoryStream stream = new MemoryStream(staticRes.bytes);
        IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        return formatter.Deserialize(stream) as GameData;
    }

    static string savePath
    {
        get
        {
            // The single file used by both ReadPlayerFromDisk and SavePlayerData.
            return Application.persistentDataPath + "/player.dat";
        }
    }

    /// <summary>
    /// Returns null when the file is absent or when any exception occurs while opening or
    /// deserializing it. In the failure case the stream is closed and the error is logged.
    /// </summary>
    public PlayerData ReadPlayerFromDisk()
    {
        PlayerData openedPlayer = null;
        if (File.Exists(savePath))
        {
            FileStream file = null;
            try
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                file = File.Open(savePath, FileMode.Open);

                openedPlayer = bf.Deserialize(file) as PlayerData;
                file.Close();
            }
            catch (Exception e)
            {
                if (file != null && file.CanRead)
                    file.Close();
                Debug.LogError("player deserialization error: " + e.Message);
            }
        }
        return openedPlayer;
    }

    /// <summary>
    /// FileMode.Create truncates any previous save, so each call replaces the whole file with the
    /// current player graph.
    /// </summary>
    void SavePlayerData()
    {
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        FileStream file = File.Open(savePath, FileMode.Create);

        bf.Serialize(file, player);
        file.Close();
    }

    /// <summary>
    /// On pause it saves, abandons any online match and schedules a reminder if energy is empty. On
    /// resume it cancels that reminder and either refills energy or restarts the countdown for the
    /// time still left.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        Debug.Log("pause: " + pause);
        if (player == null)
            return;
        
        if (pause)
        {
            SavePlayerData();
            if (isOnlineGame)
            {
                // Pausing mid-match always drops the online game: the queue and message flags are
                // reset so nothing from the old room is played after resuming.
                scene.ShowScreen(Screens.menu);
                scene.menu.ShowMain();
                gameState = null;
                receivedMessages.Clear();
                MessagePlayed = true;
                PlayingMessage = false;
                isOnlineGame = false;
                LeaveRoom();
                vsListener.waitingRoomUI.Value = false;
            }

            if (player.energy.Value == 0)
            {
                // The delay is the seconds left until energyRechargeTime; for example, 12 minutes
                // 30 seconds ahead gives 750. Notification id 10 is the same id cancelled on
                // resume.
                LocalNotification.SendNotification(10, Mathf.RoundToInt((float)(player.persistent.energyRechargeTime - DateTime.Now).TotalSeconds), LocalizedText.LocalString("push_text"), LocalizedText.LocalString("push_label"), new Color32(0xff, 0x44, 0x44, 255), true, true, true, "", LocalNotification.NotificationExecuteMode.Inexact);

            }
        }
        else
        {
            LocalNotification.CancelNotification(10);

            if (player.energy.Value < 1)
            {
                // If the stored recharge time passed while the app was paused, energy is set
                // straight to 5. The energy subscription then sees a non-zero value and stops any
                // timer.
                if (player.persistent.energyRechargeTime < DateTime.Now)
                {
                    player.energy.Value = 5;
                }
                else
                    StartEnergyTimer((player.persistent.energyRechargeTime - DateTime.Now).TotalMinutes);
            }
        }
    }

    public void MinusEnergy()
    {
        player.energy.Value--;
    }

    /// <summary>
    /// Stores the end time in player.persistent so it is saved and can be restored after a pause. A
    /// one-shot timer adds one energy point when it ends, and a one-second interval redraws the
    /// countdown label.
    /// </summary>
    void StartEnergyTimer(double minutes)
    {
        energyTimer = true;

        player.persistent.energyRechargeTime = DateTime.Now.AddMinutes(minutes);

        timerConnections.add = Observable.Timer(player.persistent.energyRechargeTime - DateTime.Now).Subscribe(_t =>
            {
                energyTimer = false;
                player.energy.Value++;
            });

        timerConnections.add = Observable.Interval(new TimeSpan(0, 0, 1)).Subscribe(_ =>
            {
                TimeSpan delta = player.persistent.energyRechargeTime - DateTime.Now;
                // Formats the remaining time as minutes and seconds. A delta of 29 minutes 59.4
                // seconds shows "29:59", and minutes beyond 99 show as three digits.
                scene.livesPanel.timerText.text = ((int)delta.TotalMinutes).ToString("00") + ":" + delta.Seconds.ToString("00");
            });
    }

    /// <summary>
    /// Binds energy to the lives panel and to the recharge logic. When energy hits zero, a
    /// 30-minute timer starts unless one is already running. Any non-zero value stops and clears
    /// it, so each timer completion (0 to 1) restores a single point.
    /// </summary>
    void ConnectPlayerDataToGameScreen()
    {
        playerConnections.DisconnectAll();

        playerConnections.add = player.energy.Subscribe(_l =>
            {
                if (_l == 0)
                {
                    if (!energyTimer)
                        StartEnergyTimer(30);
                }
                else
                {
                    energyTimer = false;
                    timerConnections.DisconnectAll();
                }
                scene.livesPanel.lives = _l;
            });
        

        scene.livesPanel.lives = player.energy.Value;
    }

    void OnApplicationQuit()
    {
        Debug.Log("quit");
        Dictionary<string, object> param = new Dictionary<string, object>();
        // Sends a Quit analytics event naming the screen the user was on, then saves the player.
        param.Add("screen", scene.currentScreen.Value.ToString());
        Analytics.CustomEvent("Quit", param);

        SavePlayerData();
    }

    /// <summary>
    /// Copies only energy and sound values from the saved file into the existing player object.
    /// This keeps its reactive properties and their subscribers in place instead of replacing them.
    /// </summary>
    void LoadPlayerData()
    {
        PlayerData data = ReadPlayerFromDisk();

        if (data!=null)
        {
            player.energy.Value = data.energy.Value;
            player.sound.Value = data.sound.Value;
        }
    }

    /// <summary>
    /// Routes incoming invitations to vsListener. Start runs this before Autentificate, which
    /// relies on the initialized PlayGamesPlatform instance.
    /// </summary>
    public void InitPlayGames()
    {
        PlayGamesPlatform.Activate();

        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .WithInvitationDelegate(vsListener.InvitationCallback)
            .Build();

        PlayGamesPlatform.InitializeInstance(config);

        PlayGamesPlatform.DebugLogEnabled = true;

        gpgInstance = PlayGamesPlatform.Instance;
    }

    void SetPopupView()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
    }



    /// <summary>
    /// Runs as a coroutine: after Play Games setup it waits one second before signing in, binding
    /// energy, starting the message loop and initializing ads.
    /// </summary>
    IEnumerator Start()
    {
        InitPlayGames();

        yield return new WaitForSeconds(1);

        Autentificate();
        ConnectPlayerDataToGameScreen();

        StartCoroutine(messagePlayer());

        adscontrol.Init();

        // The tutorial plays on first launch, or on every launch while PLAY_TUTOR is set.
        if (player.persistent.firstTime || PLAY_TUTOR)
        {
            PlayTutorial();
        }        
    }

    public void PlayTutorial()
    {
        tutorial_playing = true;
        // The completion callback clears firstTime and saves immediately, so the tutorial does not
        // auto-play again even if the app is killed before the next autosave.
        tutorial.Play(TutorialScenario.Get(), () => {
            tutorial_playing = false;
            player.persistent.firstTime = false;
            SavePlayerData();
        });
    }


 

    void Update()
    {
       
    }

    /// <summary>
    /// Plays the queue strictly in order. It waits for an entry, waits until the previous one is
    /// marked played, plays the head, waits while PlayingMessage is true, and then drops the head.
    /// Each wait yields one frame.
    /// </summary>
    IEnumerator messagePlayer()
    {
        while (true)
        {
            while (receivedMessages.Count == 0)
                yield return null;

            while (!MessagePlayed)
                yield return null;

            PlayMessage(receivedMessages[0]);

            while (PlayingMessage)
                yield return null;

            this.RemoveMessage();
        }
    }


    /// <summary>
    /// Does nothing on an empty queue. Otherwise it drops the head and sets MessagePlayed so
    /// messagePlayer can move on.
    /// </summary>
    public void RemoveMessage()
    {
        if (receivedMessages.Count > 0)
        {
            UnityEngine.Debug.Log("PLAYGAMES Message played " + receivedMessages[0].sender.name + " " + receivedMessages[0].message.type);
            receivedMessages.RemoveRange(0, 1);
            MessagePlayed = true;
        }
    }
    

    /// <summary>
    /// Acts as a toggle: it signs out when signed in, and otherwise starts authentication.
    /// UserAuthenticated and the menu buttons follow the result.
    /// </summary>
    public void Autentificate()
    {
        if (UserAuthenticated.Value)
        {
          
            PlayGamesPlatform.Instance.SignOut();
            UserAuthenticated.Value = false;
        }
        else
            PlayGamesPlatform.Instance.Authenticate((success) =>
            {
                UserAuthenticated.Value = success;
                Debug.Log("Authorization:" + success);
                if(success)
                {
                    // After a successful sign-in, PlayerScore is loaded from the leaderboard so
                    // that later wins continue from the stored score.
                    LoadScoreFromGP();
                }
            });
    }

    public void CancelMatch()
    {
        LeaveRoom();
    }

    public void StartQuickGame()
    {
        // With no energy left, the ads window is shown instead of matchmaking.
        if (player.energy.Value == 0)
        {
            scene.ShowAdsWindow();
            return;
        }

        scene.ShowConnectionWindow();
        // Requests exactly one opponent. Room and message callbacks arrive at vsListener.
        PlayGamesPlatform.Instance.RealTime.CreateQuickGame(
                minOpponents: 1,
                maxOpponents: 1,
                variant: 0,
                listener: vsListener);

    }

    //offline

    public void StartOfflineGame()
    {
        // Offline match against a Bot, with the local player as host so that CheckPlayersReady
        // runs ComputeRound locally. The game message with status true reaches GameState(true)
        // through PlayMessage and opens the skin screen.
        isOnlineGame = false;
        gameState = new GameState();
        Human me = new Human();
        me.name = LocalizedText.LocalString("you");
        me.isHost = true;

        Bot enemy = new Bot();
        enemy.name = "Bot";
        enemy.isHost = false;

        gameState.me = me;
        gameState.enemy = enemy;

        Message message = new Message(MessageType.game);
        message.status = true;

        gameState.SendToAll(message);
    }

    public void StartTutorGame()
    {
        // Same setup as StartOfflineGame, but with a TutorBot opponent and a fixed player name.
        isOnlineGame = false;
        gameState = new GameState();
        Human me = new Human();
        me.name = "You";
        me.isHost = true;

        TutorBot enemy = new TutorBot();
        enemy.name = "Bot";
        enemy.isHost = false;

        gameState.me = me;
        gameState.enemy = enemy;

        Message message = new Message(MessageType.game);
        message.status = true;

        gameState.SendToAll(message);
    }


    public void InviteFriends()
    {
        // Same energy gate as StartQuickGame, but the opponent is picked from the Play Games
        // invitation screen.
        if (player.energy.Value == 0)
        {
            scene.ShowAdsWindow();
            return;
        }

        PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(
            minOpponents: 1,
            maxOpponents: 1,
            variant: 0,
            listener: vsListener);
    }

    public void ShowInvites()
    {
        // Lets the user accept a pending invitation from the Play Games inbox. The resulting room
        // events go to vsListener.
        PlayGamesPlatform.Instance.RealTime.AcceptFromInbox(vsListener);
    }


    public void ShowAchievements()
    {
        PlayGamesPlatform.Instance.ShowAchievementsUI();
    }

    public void ShowRatings()
    {
        PlayGamesPlatform.Instance.ShowLeaderboardUI();
    }

    /// <summary>
    /// Also called by name through Invoke in ShowWinner, so renaming it breaks the delayed leave.
    /// The null checks allow calling it before Play Games is initialized.
    /// </summary>
    public void LeaveRoom()
    {
        isOnlineGame = false;
        roundTimer.DisconnectAll();
        if (PlayGamesPlatform.Instance != null && PlayGamesPlatform.Instance.RealTime != null)
            PlayGamesPlatform.Instance.RealTime.LeaveRoom();
    }

    /// <summary>
    /// Builds an online gameState. The host flag goes to me and its negation to enemy, so exactly
    /// one side runs ComputeRound. The connection window's timers are stopped so it stops counting
    /// while the game starts.
    /// </summary>
    public void InitGameState(Participant me, Participant enemy, bool host = false)
    {
        if (scene.connectionWindow != null)
        {
            scene.connectionWindow.windowText.text = LocalizedText.LocalString("starting_game");

            scene.connectionWindow.timerConnections.DisconnectAll();
        }


        gameState = new GameState();

        gameState.stats = new GameStatistics();
        gameState.stats.startFightTime = DateTime.Now;
        Human human1 = new Human();
        human1.participantId = me.ParticipantId;
        human1.name = me.DisplayName;
        human1.isHost = host;

        Human human2 = new Human();
        human2.participantId = enemy.ParticipantId;
        human2.name = enemy.DisplayName;
        human2.isHost = !host;

        gameState.me = human1;
        gameState.enemy = human2;

        isOnlineGame = true;
    }

    /// <summary>
    /// The side that calls this becomes host and broadcasts the game-start message that opens the
    /// skin screen.
    /// </summary>
    public void StartOnlineGame(Participant me, Participant enemy)
    {
        InitGameState(me, enemy, true);

        Message message = new Message(MessageType.game);
        message.status = true;

        gameState.SendToAll(message);
    }

    /// <summary>
    /// Records the sender's choice for this round. The round is resolved only once both players are
    /// ready.
    /// </summary>
    public void Attack(Player sender, float power, bool super)
    {   
        sender.isReady = true;
        sender.hitPower = power;
        sender.superAttack = super;

        CheckPlayersReady();
    }

    /// <summary>
    /// The youAreDamaged flag comes from the message status, which ComputeRound sets per recipient.
    /// </summary>
    void Damage(int damage, bool youAreDamaged)
    {
        roundTimer.DisconnectAll();
        scene.game.timerText.text = string.Empty;

        scene.game.ShowDamage(youAreDamaged, damage);
    }

    /// <summary>
    /// Shares its name with the GameState type. true opens the skin-choice screen and closes any
    /// open window; false returns to the menu.
    /// </summary>
    void GameState(bool state)
    {
        if (state)
        {
            scene.ShowScreen(Screens.choose);
            scene.CloseCurrentWindow();
        }
        else
        {
            scene.ShowScreen(Screens.menu);
        }
    }

    void StartGame()
    {
        scene.ShowScreen(Screens.game);
        // Called from SetNewRound the first time a roundstart arrives while another screen is
        // showing.
        scene.game.InitGame(gameState.me.name, gameState.me.skin, gameState.enemy.name, gameState.enemy.skin, gameState.me.stamina);
    }

    //click on attack
    public void AttackPressed(float power, bool super)
    {
        // A power of 0 counts as a defend. Statistics are updated before the attack is broadcast.
        if (power == 0)
        {
            gameState.stats.defendsCount++;
        }
        else if (super)
        {
            gameState.stats.superAttacksCount++;
        }
        else
        {
            gameState.stats.normalAttacksCount++;
        }
        gameState.stats.sumPower += power;

        // Stops the round countdown so that its timeout cannot trigger an automatic attack after
        // the player has already acted.
        roundTimer.DisconnectAll();
        scene.game.timerText.text = string.Empty;


        Message message = new Message(MessageType.attack);
        message.power = power;
        message.status = super;

        gameState.SendToAll(message);
    }

    /// <summary>
    /// Serves both the skin phase (SetSkin marks players ready) and attack rounds (Attack marks
    /// them ready). Only the host goes on to ComputeRound.
    /// </summary>
    public void CheckPlayersReady()
    {
        if (gameState.me.isReady && gameState.enemy.isReady)
        {
            scene.game.ShowAttack(gameState.me.hitPower, gameState.enemy.hitPower, gameState.me.superAttack, gameState.enemy.superAttack);

            if (gameState.me.isHost)
            {
                ComputeRound();
            }
        }
    }
    //only HOST function
    void ComputeRound()
    {
        // Ready flags are reset first so that the next round waits for fresh choices from both
        // players.
        gameState.me.isReady = false;
        gameState.enemy.isReady = false;

        // The first time both players are ready, they have just chosen skins, so only a roundstart
        // carrying the host's stamina is sent.
        if (!skinsChosed)
        {
            Message message = new Message(MessageType.roundstart);
            message.status = true;
            message.power = gameState.me.stamina;


            gameState.SendToAll(message);

            skinsChosed = true;
        }
        else
        {
            int damage = 0;

            UnityEngine.Debug.Log("ATTACK\n YOU: P= " + gameState.me.hitPower + " S= " + gameState.me.superAttack + " ENEMY P= " + gameState.enemy.hitPower + " S= " + gameState.enemy.superAttack);

            // Damage grows with the power gap: under 4 gives 1, under 7 gives 2, under 9 gives 3,
            // anything else gives 4. If either side defended (power 0), damage is 1. For example,
            // 8 against 3 has a gap of 5, so damage is 2.
            float deltaPower = Mathf.Abs(gameState.me.hitPower - gameState.enemy.hitPower);
            if (deltaPower < 4 || gameState.me.hitPower == 0 || gameState.enemy.hitPower == 0)
            {
                damage = 1;
            }
            else if (deltaPower < 7)
            {
                damage = 2;
            }
            else if (deltaPower < 9)
            {
                damage = 3;
            }
            else
            {
                damage = 4;
            }

            // A single super attack wins the round regardless of power. When both players use one
            // they cancel, superUsed becomes false and powers are compared normally.
            bool superUsed = gameState.me.superAttack || gameState.enemy.superAttack;

            bool allSuperUsed = gameState.me.superAttack && gameState.enemy.superAttack;


            // Using a super puts it on a three-round cooldown, which StartNewRound counts down.
            if (gameState.me.superAttack)
            {
                gameState.me.superPower = false;
                gameState.me.superCounter = 3;
            }
            if (gameState.enemy.superAttack)
            {
                gameState.enemy.superPower = false;
                gameState.enemy.superCounter = 3;
            }


            Message message = new Message(MessageType.damage);
            message.power = damage;
            if (allSuperUsed)
            {
                superUsed = false;
            }

            //if defend
            if (gameState.me.hitPower == gameState.enemy.hitPower && !superUsed)
            {
                message = new Message(MessageType.damage);
                message.power = 0;
                message.status = false;

                gameState.SendToHost(message);

                message = new Message(MessageType.damage);
                message.power = 0;
                message.status = false;

                gameState.SendToClient(message);

            }


            UnityEngine.Debug.Log("sUPER used " + superUsed);

            if (!superUsed)
            {

                // Status tells each recipient whether they are the one hit: the host gets false
                // and the client true when the host's power is higher. Health is clamped to the
                // range from 0 to maxHealth.
                if (gameState.me.hitPower > gameState.enemy.hitPower)
                {
                    message = new Message(MessageType.damage);
                    message.power = damage;
                    message.status = false;

                    gameState.SendToHost(message);

                    message = new Message(MessageType.damage);
                    message.power = damage;
                    message.status = true;

                    gameState.SendToClient(message);

                    UnityEngine.Debug.Log("Winner is me");
                    gameState.enemy.health -= damage;
                    gameState.enemy.health = Mathf.Clamp(gameState.enemy.health, 0, gameState.enemy.maxHealth);
                }
                if (gameState.me.hitPower < gameState.enemy.hitPower)
                {
                    message = new Message(MessageType.damage);
                    message.power = damage;
                    message.status = true;

                    gameState.SendToHost(message);

                    message = new Message(MessageType.damage);
                    message.power = damage;
                    message.status = false;

                    gameState.SendToClient(message);

                    UnityEngine.Debug.Log("Winner is enemy");
                    gameState.me.health -= damage;
                    gameState.me.health = Mathf.Clamp(gameState.me.health, 0, gameState.me.maxHealth);
                }
            }
            else if (gameState.me.superAttack)
            {
                message = new Message(MessageType.damage);
                message.power = damage;
                message.status = false;

                gameState.SendToHost(message);

                message = new Message(MessageType.damage);
                message.power = damage;
                message.status = true;

                gameState.SendToClient(message);

                UnityEngine.Debug.Log("Winner is me");
                gameState.enemy.health -= damage;
                gameState.enemy.health = Mathf.Clamp(gameState.enemy.health, 0, gameState.enemy.maxHealth);
            }
            else
            {


                message = new Message(MessageType.damage);
                message.power = damage;
                message.status = true;

                gameState.SendToHost(message);

                message = new Message(MessageType.damage);
                message.power = damage;
                message.status = false;

                gameState.SendToClient(message);

                UnityEngine.Debug.Log("Winner is enemy");
                gameState.me.health -= damage;
                gameState.me.health = Mathf.Clamp(gameState.me.health, 0, gameState.me.maxHealth);
            }
            // Each side spends stamina equal to its hit power, then regains 3 after a defend or 1
            // otherwise, clamped to maxStamina. For example, 10 stamina and a hit of 6 leaves 4,
            // plus 1 gives 5.
            gameState.me.stamina -= gameState.me.hitPower;
            gameState.enemy.stamina -= gameState.enemy.hitPower;

            int staminaGain;
            if (gameState.me.hitPower == 0)
            {
                staminaGain = 3;
            }
            else
            {
                staminaGain = 1;
            }
            gameState.me.stamina = Mathf.Clamp(gameState.me.stamina + staminaGain, 0, gameState.me.maxStamina);


            if (gameState.enemy.hitPower == 0)
            {
                staminaGain = 3;
            }
            else
            {
                staminaGain = 1;
            }
            gameState.enemy.stamina = Mathf.Clamp(gameState.enemy.stamina + staminaGain, 0, gameState.enemy.maxStamina);

            StartNewRound();
        }
    }

    public void Disconnect()
    {
        Message msg = new Message(MessageType.win);
        msg.status = false;

        gameState.me.SendMessage(msg);
    }

    /// <summary>
    /// Clears the super flags and counts down each cooldown. After a super the counter is 3, and
    /// the decrement in the same round leaves 2. It then drops to 1, and the super returns on the
    /// third StartNewRound, when the counter reaches 0.
    /// </summary>
    void StartNewRound()
    {
        gameState.me.superAttack = false;
        gameState.enemy.superAttack = false;

        if (--gameState.me.superCounter <= 0)
            gameState.me.superPower = true;
        if (--gameState.enemy.superCounter <= 0)
            gameState.enemy.superPower = true;

        // Each side receives its own stamina and super availability, which SetNewRound passes to
        // the game screen.
        Message message = new Message(MessageType.roundstart);
        message.status = gameState.me.superPower;
        message.power = gameState.me.stamina;

        gameState.SendToHost(message);

        message = new Message(MessageType.roundstart);
        message.status = gameState.enemy.superPower;
        message.power = gameState.enemy.stamina;

        gameState.SendToClient(message);


        // Health is checked after the roundstart messages. Each side is told from its own view
        // whether it won, and nothing further is sent once one side reaches 0.
        if (gameState.me.health == 0)
        {
            Message msg;
            msg = new Message(MessageType.win);
            msg.status = true;
            gameState.SendToClient(msg);
            msg.status = false;
            gameState.SendToHost(msg);
            return;
        }

        if (gameState.enemy.health == 0)
        {
            Message msg;
            msg = new Message(MessageType.win);
            msg.status = false;
            gameState.SendToClient(msg);
            msg.status = true;
            gameState.SendToHost(msg);
            return;
        }
    }

    /// <summary>
    /// The first roundstart switches to the game screen. Online rounds count turns and start an
    /// 11-second countdown.
    /// </summary>
    void SetNewRound(float stamina, bool super)
    {
        gameState.me.isReady = false;
        gameState.enemy.isReady = false;

        if (scene.currentScreen.Value != Screens.game)
            StartGame();

        if (isOnlineGame)
        {
            gameState.stats.turns++;
            StartRoundTimer(11);
        }

        scene.game.ShowNewRound(stamina, super);
    }
    /// <summary>
    /// When the countdown expires, scene.game.AttackPressed(false) is called so that an idle player
    /// still acts. The label shows the seconds part of the remaining time, so 11 seconds displays
    /// 10, 09 and so on.
    /// </summary>
    public void StartRoundTimer(float seconds)
    {
        roundTimer.DisconnectAll();

        DateTime roundEndTime = DateTime.Now.AddSeconds(seconds);

        roundTimer.add = Observable.Timer(roundEndTime - DateTime.Now).Subscribe(_t =>
        {
            scene.game.AttackPressed(false);
            scene.game.timerText.text = string.Empty;
        });

        roundTimer.add = Observable.Interval(new TimeSpan(0, 0, 1)).Subscribe(_ =>
        {
            TimeSpan delta = roundEndTime - DateTime.Now;
            scene.game.timerText.text = delta.Seconds.ToString("00");
        });
    }



    //End game
    void ShowWinner(bool isWinner)
    {
        // An online loss costs one energy and an online win raises the leaderboard score. Either
        // way the room is left after 3 seconds, and online results are sent to analytics before
        // the online flag is cleared.
        gameState.stats.endFightTime = DateTime.Now;

        instance.scene.ShowEndGameWindow(isWinner);

        if (isOnlineGame && !isWinner)
            player.energy.Value--;

        if(isOnlineGame && isWinner)
        {
            ReportWinner();
        }

        MessagePlayed = true;
        Invoke("LeaveRoom", 3);

        if (isOnlineGame)
        {
            Dictionary<string, object> param = gameState.stats.GetStatsDict();
            param.Add("Winner", isWinner);
            Analytics.CustomEvent("FightInfo", param);
            isOnlineGame = false;
        }
    }

    public void ReportWinner()
    {
        // Increments the PlayerScore loaded at sign-in and reports the new total. On success,
        // ReportScore also updates achievements with that total.
        ReportScore(++PlayerScore, "YOUR_LEADERBOARD_ID");
    }

    public void AddMessageToQueue(Message msg, Player sender)
    {
        // The second overload resolves the sender from a participant id through gameState.
        receivedMessages.Add(new MessagePair(sender, msg));
    }
    public void AddMessageToQueue(Message msg, string senderId)
    {
        receivedMessages.Add(new MessagePair(gameState.GetPlayerById(senderId), msg));
    }

    void PlayMessage(MessagePair msg)
    {
        // Marks a message as in progress. Types without a case, and repeat, are consumed without
        // any effect.
        MessagePlayed = false;
        switch (msg.message.type)
        {
            case (MessageType.attack):
                Attack(msg.sender, msg.message.power, msg.message.status);
                break;
            case (MessageType.damage):
                Damage((int)msg.message.power, msg.message.status);
                break;
            case (MessageType.win):
                ShowWinner(msg.message.status);
                break;
            case (MessageType.roundstart):
                SetNewRound(msg.message.power, msg.message.status);
                break;
            case (MessageType.game):
                GameState(msg.message.status);
                break;
            case (MessageType.repeat):
                break;
            case (MessageType.skin):
                SetSkin(msg.sender, msg.message.power);
                break;
        }
    }

    /// <summary>
    /// The skin index travels in the float power field. For the offline bot, the displayed name
    /// comes from the localized key "name_" followed by that index.
    /// </summary>
    void SetSkin(Player player, float power)
    {
        player.isReady = true;
        player.skin = (int)power;
        if (player == gameState.enemy && !isOnlineGame)
        {
            player.name = LocalizedText.LocalString("name_" + ((int)power).ToString());
        }
        CheckPlayersReady();
    }

    public void ChooseSkin(int num)
    {
        // Statistics store the skin number 1-based, while the message carries the 0-based index.
        gameState.stats.skinNum = num + 1;

        Message message = new Message(MessageType.skin);
        message.power = num;
        gameState.SendToAll(message);
    }

    public void BackFromSkinChose()
    {
        scene.ShowScreen(Screens.menu);
        // Leaving the skin screen during an online game also leaves the room.
        if (isOnlineGame)
            LeaveRoom();
    }

    public void EnemyLeave()
    {
        // During an online fight, a win for the local player is played at once, bypassing the
        // queue. In any other state the app just returns to the menu.
        if (scene.currentScreen.Value == Screens.game && isOnlineGame)
        {
            Message message = new Message(MessageType.win);
            message.status = true;
            PlayMessage(new MessagePair(gameState.me, message));
        }
        else
        {
            GameState(false);
        }


    }

    public void Repeat()
    {
        StartOfflineGame();
    }


    void ReportScore(long score, string leaderboardID)
    {
        // On success, achievements are evaluated with the same score. On failure, only a log line
        // is written.
        PlayGamesPlatform.Instance.ReportScore(score, leaderboardID, (bool status)=>
        {
            if(status)
            {
                Debug.Log("SCORE REPOERTED SUCCESFULLY");

                ReportAchievements(Mathf.RoundToInt(score));
            }
            else
                Debug.Log("SCORE REPOERT FAIL");
        } );
    }

    public void ResetScore()
    {
        // Reports a score of 0, which on success also runs achievement evaluation with 0.
        ReportScore(0, "YOUR_LEADERBOARD_ID");
    }

    /// <summary>
    /// Finds the last achievement whose threshold is not above the score. For thresholds 1, 5 and
    /// 10, a score of 7 stops at index 2 and picks index 1, with next_ach at 10. A score of 12
    /// picks the last entry, and a score of 0 clamps to index 0.
    /// </summary>
    public void ReportAchievements(int score)
    {
        int ach_index = gameStatic.ach.Count - 1;

        for (int i = 0; i < gameStatic.ach.Count; i++)
        {
            if (score < gameStatic.ach[i].score)
            {
                ach_index = Mathf.Clamp(i - 1, 0, gameStatic.ach.Count);
                break;
            }
        }

        Achievement ach = gameStatic.ach[ach_index];

        Achievement next_ach= null;
        if (ach_index < gameStatic.ach.Count - 1)
        {
            next_ach = gameStatic.ach[ach_index + 1];
        }

        // Hitting a threshold exactly unlocks that achievement, resets the next one to 0, and then
        // increments it by the score. Beyond index 11 the increment is scaled down: halved at
        // index 12, divided by 5 at 13 and by 10 at 14.
        if (score == ach.score)
        {
            PlayGamesPlatform.Instance.ReportProgress(ach.id, 100.0, (success)=>
           {
               if (success)
               {
                   if (next_ach != null)
                   {
                       PlayGamesPlatform.Instance.ReportProgress(next_ach.id, 0, (s) =>
                       {
                           if (ach_index < 12)
                           {
                               PlayGamesPlatform.Instance.IncrementAchievement(next_ach.id, score, (i) =>
                               {
                                   if (i)
                                   {
                                       Debug.Log("IncrementedAchievement");
                                   }
                               });
                           }
                           else if (ach_index == 12)
                           {
                               PlayGamesPlatform.Instance.IncrementAchievement(next_ach.id, score /2, (i) =>
                               {
                                   if (i)
                                   {
                                       Debug.Log("IncrementedAchievement");
                                   }
                               });
                           }
                           else if (ach_index == 13)
                           {
                               PlayGamesPlatform.Instance.IncrementAchievement(next_ach.id, score /5, (i) =>
                               {
                                   if (i)
                                   {
                                       Debug.Log("IncrementedAchievement");
                                   }
                               });
                           }
                           else if (ach_index == 14)
                           {
                               PlayGamesPlatform.Instance.IncrementAchievement(next_ach.id, score / 10, (i) =>
                               {
                                   if (i)
                                   {
                                       Debug.Log("IncrementedAchievement");
                                   }
                               });
                           }
                       });
                   }
               }
           });
        }
        else
        {
            // Between thresholds, the next achievement advances by one step. At index 12 this
            // happens only on even scores, at 13 on multiples of 5 and at 14 on multiples of 10.
            // For example, a score of 25 at index 13 adds 1.
            if (ach_index < 12)
            {
                PlayGamesPlatform.Instance.IncrementAchievement(next_ach.id, 1, (i) =>
                {
                    if (i)
                    {
                        Debug.Log("IncrementedAchievement");
                    }
                });
            }
            else if (ach_index == 12 && score % 2 == 0)
            {
                PlayGamesPlatform.Instance.IncrementAchievement(next_ach.id, 1, (i) =>
                {
                    if (i)
                    {
                        Debug.Log("IncrementedAchievement");
                    }
                });
            }
            else if (ach_index == 13 && score % 5 == 0)
            {
                PlayGamesPlatform.Instance.IncrementAchievement(next_ach.id, 1, (i) =>
                {
                    if (i)
                    {
                        Debug.Log("IncrementedAchievement");
                    }
                });
            }
            else if (ach_index == 14 && score % 10 == 0)
            {
                PlayGamesPlatform.Instance.IncrementAchievement(next_ach.id, 1, (i) =>
                {
                    if (i)
                    {
                        Debug.Log("IncrementedAchievement");
                    }
                });
            }
        }
    }

    public void LoadScoreFromGP()
    {
        // Fetches the player's own all-time public leaderboard entry. Int32.TryParse writes 0 to
        // PlayerScore when formattedValue does not parse, so a failed parse resets the local
        // score.
        PlayGamesPlatform.Instance.LoadScores("YOUR_LEADERBOARD_ID",LeaderboardStart.PlayerCentered,1,LeaderboardCollection.Public,LeaderboardTimeSpan.AllTime,(data)=>
        {
            if(data.Valid)
            {
                if (Int32.TryParse(data.PlayerScore.formattedValue, out instance.PlayerScore))
                {
                    Debug.Log("SCORE LOADED");
                }
            }
        });    
    }
}
