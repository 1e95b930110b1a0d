// Stand-in for UIRect (NGUI 3.0.x): the abstract base of widgets and panels; here it only carries alpha.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>Opacity of this rectangle, 0..1.</summary>
	public abstract float alpha { get; set; }
}
