/*
 * An empty GUI manager; all of its behaviour comes from its base class.
 */
using UnityEngine;


[AddComponentMenu( "Prime31/Store/StoreKitGUIManager" )]
public class StoreKitGUIManager : Prime31.MonoBehaviourGUI
{
}
