/*
 * Per-player saved data. The sound and energy settings are reactive properties, so subscribers see
 * changes; they default to sound on and 5 energy.
 */
using System.Xml.Serialization;
using UniRx;
[System.Serializable]
public class PlayerData 
{
	public PlayerStaticData persistent;
	public ReactiveProperty<bool> sound;
	public ReactiveProperty<int> energy;
    public PlayerData()

    {
		persistent = new PlayerStaticData();
		sound = new ReactiveProperty<bool>();
		sound.Value=true;
		energy = new ReactiveProperty<int>();
		energy.Value=5;
	}

}
