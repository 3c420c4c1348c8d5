/*
 * Defines the tutorial as an ordered list of steps built by TutorialScenario.Get. Each
 * TutorialTask either carries a scripted Message, marked as coming from the bot or the player, or
 * carries localized messageText with a Type. The blockRaycast, pause, pressCount and super fields
 * qualify a step.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialTask
{
	public bool blockRaycast;
	public string messageText;

	/// <summary>
	/// The members have explicit values, so their integer values stay fixed if the members are
	/// reordered.
	/// </summary>
	public enum Type
	{
		message = 0,
		power = 1,
		zero = 2,
		press = 3,
		hold = 4,
		damage = 5,
		wait = 6,
	}

	public Type type;
	public Message message;
	public bool isBot;
	/// <summary>
	/// Defaults to 1, and no step built in Get changes it.
	/// </summary>
	public int pressCount = 1;
	public bool pause;

	public bool super;
}

public class TutorialScenario
{
	public List<TutorialTask> tasks;

	/// <summary>
	/// Builds a new scenario on every call, so the localized strings are looked up at that moment.
	/// </summary>
	public static TutorialScenario Get()
	{
		TutorialScenario scenario = new TutorialScenario ();
		scenario.tasks = new List<TutorialTask> ();
		// Opens with a player round start at power 10, then a bot attack at power 1, before the
		// first instructions.
		scenario.tasks.Add (new TutorialTask()
			{
				blockRaycast = true,
				type = TutorialTask.Type.message,
				message = new Message(MessageType.roundstart)
				{
					status = true,
					power = 10
				},
				isBot = false
			});
		scenario.tasks.Add (new TutorialTask()
			{
				blockRaycast = true,
				type = TutorialTask.Type.message,
				message = new Message(MessageType.attack)
				{
					status = false,
					power = 1
				},
				isBot = true
			});
		scenario.tasks.Add (new TutorialTask()
			{
				blockRaycast = true,
				messageText = LocalizedText.LocalString("tutor_1"),
				type = TutorialTask.Type.power
			});
		scenario.tasks.Add (new TutorialTask()
			{
				blockRaycast = true,
				messageText = LocalizedText.LocalString("tutor_2"),
				type = TutorialTask.Type.press,
				pause = true,
			});
		// The player's damage message at power 1 comes before the damage and zero instruction
		// steps.
		scenario.tasks.Add (new TutorialTask()
			{
				blockRaycast = true,
				type = TutorialTask.Type.message,
				message = new Message(MessageType.damage)
				{
					status = false,
					power = 1
				},
				isBot = false
			});
		scenario.tasks.Add (new TutorialTask()
			{
				blockRaycast = true,
				messageText = LocalizedText.LocalString("tutor_3"),
				type = TutorialTask.Type.damage,
				pause = false,
			});
		scenario.tasks.Add (new TutorialTask()
			{
				blockRaycast = true,
				messageText = LocalizedText.LocalString("tutor_4"),
				type = TutorialTask.Type.zero
			});
		// Second exchange: a bot attack at power 10, a press step without pause, then a wait.
		scenario.tasks.Add (new TutorialTask()
			{
				blockRaycast = true,
				type = TutorialTask.Type.message,
				message = new Message(MessageType.attack)
				{
					status = false,
					power = 10
				},
				isBot = true
			});
		scenario.tasks.Add (new TutorialTask()
			{
				blockRaycast = true,
				messageText = LocalizedText.LocalString("tutor_5"),
				type = TutorialTask.Type.press,
				pause = false,
			});
		scenario.tasks.Add (new TutorialTask()
			{
				blockRaycast = true,
				type = TutorialTask.Type.wait
			});
		scenario.tasks.Add (new TutorialTask()
			{
				blockRaycast = true,
				messageText = LocalizedText.LocalString("tutor_1"),
				type = TutorialTask.Type.power,
			});
		// Third exchange: a bot attack at power 3 answered by a press step with super set. It is
		// followed by a wait and a final win message with status true.
		scenario.tasks.Add (new TutorialTask()
			{
				blockRaycast = true,
				type = TutorialTask.Type.message,
				message = new Message(MessageType.attack)
				{
					status = false,
					power = 3
				},
				isBot = true
			});
		scenario.tasks.Add (new TutorialTask()
			{
				blockRaycast = true,
				messageText = LocalizedText.LocalString("tutor_6"),
				type = TutorialTask.Type.press,
				pause = false,
				super = true,
			});
		scenario.tasks.Add (new TutorialTask()
			{
				blockRaycast = true,
				type = TutorialTask.Type.wait
			});
		scenario.tasks.Add (new TutorialTask()
			{
				blockRaycast = true,
				type = TutorialTask.Type.message,
				message = new Message(MessageType.win)
				{
					status = true,
				},
				isBot = false
			});


		return scenario;
	}
}
