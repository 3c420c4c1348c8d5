/*
 * Defines the match network message and its fixed binary layout: a 32-bit type, a one-byte bool
 * and a 4-byte float, 9 bytes in all. The byte constructor reads the same fields in the same order
 * that the bytes property writes them. MessagePair ties a message to the player who sent it.
 */
using System;
using System.IO;
using System.Xml.Serialization;


[Serializable]
public class Message
{
	[UnityEngine.SerializeField]
	public MessageType type;
	[UnityEngine.SerializeField]
	public bool status;
	[UnityEngine.SerializeField]
	public float power;


	public Message(byte[] bytes)
	{
		MemoryStream ms = new MemoryStream(bytes);
		BinaryReader reader = new BinaryReader(ms);
		// If the array is too short, the read throws and the error is only logged. Fields read
		// before the failure keep their values and the rest stay at their defaults.
		try
		{

			type = (MessageType)reader.ReadInt32();
			status = reader.ReadBoolean();
			power = reader.ReadSingle();
		}
		catch
		{
			UnityEngine.Debug.LogError("Message deserialization error");
		}
	}

	public Message(MessageType type)
	{
		this.type = type;
	}
	public Message()
	{

	}

	public byte[] bytes
	{
		// Builds a new array on every get, so a cached result does not reflect later field
		// changes.
		get
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(ms);

			writer.Write((int)type);
			writer.Write(status);
			writer.Write(power);
			writer.Flush();

			return ms.ToArray();
		}
	}

	public override string ToString()
	{
		return type.ToString() + " status= " + status + " power= " + power;
	}
}

public class MessagePair
{
	public Player sender;
	public Message message;

	public MessagePair(Player sender, Message msg)
	{
		this.sender = sender;
		this.message = msg;
	}

}
