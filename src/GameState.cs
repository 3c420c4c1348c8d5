/// <summary>
/// Holds a match's two players and its statistics and routes messages by role: SendToHost and
/// SendToClient pick whichever player's isHost matches, me or enemy, and GetPlayerById gives null
/// for an unknown id.
/// </summary>
public class GameState
{
	public Player me;
	public Player enemy;
	public GameStatistics stats = new GameStatistics();

	public void SendToAll(Message message)
	{
		// The local player first: offline its message is queued before the bot's answer.
		me.SendMessage(message);
		enemy.SendMessage(message);
	}

	public void SendToHost(Message message)
	{
		GetPlayer(true).SendMessage(message);
	}

	public void SendToClient(Message message)
	{
		GetPlayer(false).SendMessage(message);
	}

	Player GetPlayer(bool host)
	{
		return me.isHost == host ? me : enemy;
	}

	public Player GetPlayerById(string participantId)
	{
		if (me.participantId == participantId)
			return me;
		if (enemy.participantId == participantId)
			return enemy;
		return null;
	}
}
