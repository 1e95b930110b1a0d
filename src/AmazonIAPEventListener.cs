/*
 * An empty component that only registers itself under a store menu path.
 */
using UnityEngine;


[AddComponentMenu( "Prime31/Store/AmazonIAPEventListener" )]
public class AmazonIAPEventListener : MonoBehaviour
{

}
