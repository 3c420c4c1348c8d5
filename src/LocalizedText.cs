/*
 * Fills the attached Text with a string looked up by id in GameController's string table. It picks
 * the Russian text when the system language is Russian and the English text otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizedText : MonoBehaviour {
	Text text;
	public string sringId;
    public static bool isRussian
    {
        get
        {
            return Application.systemLanguage == SystemLanguage.Russian;
        }
    }
	public static string LocalString(string id)
	{
		if (id != null)
		{
			if(GameController.instance.gameStatic.strings.ContainsKey(id))
				return Application.systemLanguage == SystemLanguage.Russian ? GameController.instance.gameStatic.strings[id].string_ru : GameController.instance.gameStatic.strings[id].string_en;
		}
		// Reached when the id is null or not in the table, so the placeholder makes missing keys
		// visible on screen; a null id yields just "No ".
		return "No " + id;
	}
	void SetLocalizedText()
	{
        text.text = LocalString(sringId);
	}
    public void Awake()
    {
        // Caches the Text in Awake so that Start can use it.
        text = GetComponent<Text>();
    }
	// Use this for initialization
	public void Start () {
		SetLocalizedText();
	}
	
}
