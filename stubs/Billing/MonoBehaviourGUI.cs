// Stand-in for Prime31.MonoBehaviourGUI (Prime31 plugins): the base class of StoreKitGUIManager; src uses no member of it.
using UnityEngine;

namespace Prime31
{
	public class MonoBehaviourGUI : MonoBehaviour
	{
	}
}
