// Stand-in for SampleUI (FingerGestures samples): the sample's on-screen text; keeps the status and help texts.
using UnityEngine;

public class SampleUI : MonoBehaviour
{
	public string StatusText = "";
	public string HelpText = "";
}
