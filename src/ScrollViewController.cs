using UnityEngine;
using I2.Loc;

public class ScrollViewController : MonoBehaviour
{



	public int ArraySize = 4;

	// Use this for initialization
	void Start ()
	{
		// Applied once at Start, so changing ArraySize afterwards does not re-lay out the table.
		gameObject.GetComponent<UITable>().columns = ArraySize;
	}


	// Update is called once per frame
	void Update ()
	{
		
	}
}
