// Stand-in for UIFont (NGUI 3.0.x): a bitmap font asset that labels refer to; it holds nothing here.
using UnityEngine;

public class UIFont : MonoBehaviour
{
}
