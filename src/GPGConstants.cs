using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This component has no behaviour, and its Start and Update are empty.
/// </summary>
public class GPGConstants : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

}
