// Stand-in for UIInput (NGUI 3.0.x): a text input field; keeps the typed text (`value`, and the older name `text`).
using UnityEngine;

public class UIInput : MonoBehaviour
{
	string mValue = "";

	public string value
	{
		get { return mValue; }
		set { mValue = value ?? ""; }
	}

	/// <summary>The older name of value.</summary>
	public string text
	{
		get { return value; }
		set { this.value = value; }
	}
}
