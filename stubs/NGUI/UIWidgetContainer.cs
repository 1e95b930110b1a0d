// Stand-in for UIWidgetContainer (NGUI 3.0.x): the common base of layout containers (UITable, UIGrid, UIProgressBar).
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
}
