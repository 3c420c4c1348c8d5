/*
 * Collects one fight's counts and returns them as a new string-keyed dictionary on each call.
 */
using System;
using System.Collections.Generic;

public class GameStatistics
{
	public DateTime startFightTime;
	public DateTime endFightTime;
	public int turns;
	public int skinNum;
	public int defendsCount;
	public int superAttacksCount;
	public int normalAttacksCount;
	public float sumPower;

	public Dictionary<string, object> GetStatsDict()
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		// Truncated toward zero: a fight of 90.7 seconds gives 90, and an end before the start
		// gives a negative count.
		dict.Add("fightTime", (int)(endFightTime - startFightTime).TotalSeconds);
		dict.Add("turns", turns);
		dict.Add("skinNum", skinNum);
		dict.Add("defendsCount", defendsCount);
		dict.Add("superAttacksCount", superAttacksCount);
		dict.Add("normalAttacksCount", normalAttacksCount);
		dict.Add("sumPower", sumPower);
		return dict;
	}
}
