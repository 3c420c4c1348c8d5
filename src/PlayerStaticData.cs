/*
 * A serializable record of a firstTime flag, true by default, and an energy recharge time.
 */
using System;

[Serializable]
public class PlayerStaticData
{
	public bool firstTime = true;
	public DateTime energyRechargeTime;
}
