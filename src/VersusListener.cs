/*
 * Receives Play Games real-time room callbacks and drives GameController from them. The reactive
 * waitingRoomUI flag is true while the waiting room UI is up, and a subscription keeps the
 * fast-match button disabled for that whole time. A successful connection waits four seconds,
 * clears the flag and starts a game with the connected participants; a failed one only clears the
 * flag. Participant departures reach the controller only while the room is still connected.
 * Incoming bytes are wrapped in Message and queued on GameController with the sender id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class VersusListener : MonoBehaviour, RealTimeMultiplayerListener
{
    public ReactiveProperty<bool> waitingRoomUI = new ReactiveProperty<bool>();
    private bool RoomConnected;
    private bool waitingRoomClosed;

    ConnectionCollector connections = new ConnectionCollector();

    public List<Participant> participants;

    void Start()
    {
        connections.DisconnectAll();

        // UniRx delivers the current value on subscribing, so the button state is set right away
        // and updated on every change.
        connections.add = waitingRoomUI.Subscribe(s =>
        {
            GameController.instance.scene.menu.FastMatchButton.interactable = !s;
        });
    }

    public void InvitationCallback(Invitation invitation, bool shouldAutoAccept)
    {
        Debug.Log("Invitation " + invitation.Inviter);
    }

    public void OnRoomConnected(bool success)
    {
        RoomConnected = success;
        if (success)
        {
            StartCoroutine(GameStart());
            Debug.Log("ROOM CONNECTED SUCESS");
        }
        else
        {
            Debug.Log("ROOM CONNECTED FAIL");
            // Clearing the flag re-enables the fast-match button through the subscription.
            waitingRoomUI.Value = false;
        }
    }

    /// <summary>
    /// Once the game is back from the waiting UI and the room is not connected, LeaveRoom is called
    /// again every frame.
    /// </summary>
    void Update()
    {
        if (waitingRoomClosed && waitingRoomUI.Value == true && PlayGamesPlatform.Instance.RealTime.IsRoomConnected() == false)
        {
            PlayGamesPlatform.Instance.RealTime.LeaveRoom();
        }
    }

    void OnApplicationPause(bool pause)
    {
        // The waiting UI covers the game while it is shown; the game resuming means it has closed.
        waitingRoomClosed = !pause && waitingRoomUI.Value;
    }

    IEnumerator GameStart()
    {
        // The flag stays set during this wait, so the fast-match button stays disabled.
        yield return new WaitForSeconds(4f);
        waitingRoomUI.Value = false;

        participants = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants(); 
        Debug.Log("START " + (participants != null ? participants.Count : 0));
        // A null list or fewer than two participants starts nothing, although the flag has already
        // been cleared.
        if (participants != null)
        if (participants.Count > 1)
        {
            // With two participants the local player is passed first in both branches. The one
            // listed first calls StartOnlineGame, and the other calls InitGameState with false.
            if (participants[0] == PlayGamesPlatform.Instance.RealTime.GetSelf())
            {
                GameController.instance.StartOnlineGame(participants[0], participants[1]);
            }
            else {
                GameController.instance.InitGameState(participants[1], participants[0], false);
            }
        }

    }

    public void OnRoomSetupProgress(float percent)
    {
        // Progress arrives repeatedly, and only a report that comes while the UI is not up opens
        // it. waitingRoomClosed is reset so that Update leaves the room only after the next
        // resume.
        if ((waitingRoomUI.Value) == false)
        {
            Debug.Log("ROOM SHOW UI " );
            waitingRoomClosed = false;
            waitingRoomUI.Value = true;
            PlayGamesPlatform.Instance.RealTime.ShowWaitingRoomUI();
        }
    }

    public bool IsRoomConnected()
    {
        // False before any OnRoomConnected call, and OnLeftRoom does not reset it.
        return RoomConnected;
    }

    public void DeclineInvitation(string invitationId)
    {

    }

    public void OnLeftRoom()
    {
        Debug.Log("ROOM LEFT");
        // Leaving the room disconnects the controller only during an online game.
        if (GameController.instance.isOnlineGame)
        {
            GameController.instance.Disconnect();
        }
    }

    public void OnParticipantLeft(Participant participant)
    {
        if (PlayGamesPlatform.Instance.RealTime.IsRoomConnected() == true)
        {
            GameController.instance.EnemyLeave();
        }
    }

    public void OnPeersConnected(string[] participantIds)
    {
        // Only the first id is logged.
        Debug.Log(participantIds[0] + " Connected");
    }

    public void OnPeersDisconnected(string[] participantIds)
    {
        if (PlayGamesPlatform.Instance.RealTime.IsRoomConnected() == true)
        {
            GameController.instance.EnemyLeave();
        }
    }

    public void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data)
    {
        // isReliable is not used; the raw bytes become a Message.
        Message msg = new Message(data);
        GameController.instance.AddMessageToQueue(msg, senderId);
    }

}
