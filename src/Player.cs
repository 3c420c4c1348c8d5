/*
 * Models a match participant and how messages reach it. The abstract Player holds health, stamina
 * and super-attack state, starting at 10 health and 10 stamina. Human sends messages through
 * Google Play Games real-time multiplayer or queues them locally. Bot builds its own reply and
 * queues that instead. TutorBot drops every message it is sent.
 */
using System;


public abstract class Player
{
	public string name;
	public string participantId;
	public int skin;
	public int health;
	public int maxHealth;
	public bool isReady;
	public float stamina;
	public float maxStamina;
	public float hitPower;
	public bool superAttack;
    public bool superPower;
    public int superCounter;
    public bool isHost;
    public bool repeat;
	public Player()
	{
		health = 10;
		maxHealth = health;
		stamina = 10;
		maxStamina = stamina;
		isReady = false;
        superPower = true;
        superAttack = false;
	}

	public abstract void SendMessage(Message message);
	public string ToString()
	{
		var s = "PLAYER\n";
		s = s + "NAME = " + name + "\n";
		s = s + "ID = " + participantId + "\n";
		s = s + "HEALTH = " + health + "\n";
		s = s + "isReady = " + isReady + "\n";
		s = s + "isHost = " + isHost + "\n";
		return s;
	}
}
public class Human : Player
{
	public override void SendMessage(Message message)
	{
		if (GameController.instance.isOnlineGame)
		{
			// The local player's own messages go into the local queue, and only messages for a
			// remote participant go over the network.
			if (GooglePlayGames.PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId != null && GooglePlayGames.PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId == participantId)
			{
				GameController.instance.AddMessageToQueue(message, this);
			}
			else
			{
				// The first argument requests reliable delivery to that one participant.
				GooglePlayGames.PlayGamesPlatform.Instance.RealTime.SendMessage(true, participantId, message.bytes);
			}
		}
		else
		{
			// Offline games never touch the network; every message goes through GameController's
			// queue.
			GameController.instance.AddMessageToQueue(message, this);
		}
	}
	
	
}
public class Bot : Player
{
	public override void SendMessage(Message message)
	{
		
		
		var answer = BotAnswer(message);

		// A message type the bot does not answer produces null, and nothing is queued.
		if (answer != null)
		{
			GameController.instance.AddMessageToQueue(answer, this);
		}


	}

	Message BotAnswer(Message msg)
	{
		switch (msg.type)
		{
			case MessageType.roundstart:
				stamina = msg.power;
                superPower = msg.status;
                var a = new Message(MessageType.attack);
                // If the round allows a super attack, the bot uses it about half the time.
                if (superPower && UnityEngine.Random.value > 0.5f)
                {
                    a.status = true;
                }
                else
                {
                    a.status = false;
                }
                
                // Picks a power from 0 up to the round's stamina, rounded to one decimal. For
                // example, stamina 7.3 and a roll of 4.26 give 4.3.
                a.power = (float)Math.Round(UnityEngine.Random.Range(0f, stamina), 1); 
				return a;
			case MessageType.game:
				if (msg.status)
				{
					// The int overload of Random.Range excludes the upper bound, so the bot's skin
					// is 1, 2 or 3.
					return new Message(MessageType.skin) { power = UnityEngine.Random.Range(1, 4), status = true };
				}
				return null;
		}
		return null;
	}
}
public class TutorBot : Player
{
	public override void SendMessage(Message message)
	{
	
	}
}
