/*
 * Loads an LWF animation named after this object from the asset bundle, fits it to the "LWF
 * Camera" height, and plays named clips on the root movie.
 */
using UnityEngine;

public class LWFSampleObject : LWFObject
{
	public AssetBundle assetBundle;
	
	public string CurrentClip ;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	public void LoadLWFObject ()
	{
		string name = base.name;
		string suffix = string.Empty;
		Camera tCam = GameObject.Find("LWF Camera").GetComponent<Camera>();
		// Puts this object on the camera's layer so that camera renders it.
		base.gameObject.layer = tCam.gameObject.layer;
		
		Load(assetBundle, name ,suffix ,string.Empty , 0, 1.0f, 0 , tCam , null , true , true, null, null, null, null, null, null, "LWF");
		
		// The cast applies before the multiply, so an orthographic size of 4.5 gives 8.
		int camOrthoSize = (int) tCam.orthographicSize*2;

		
		FitForHeight( camOrthoSize );
		
		float aspectRatio=lwf.width / ( tCam.aspect * lwf.height );

		CurrentClip = "Idle";
	}
	
	public void PlayClip(string name)
	{
		CurrentClip = name;
		// "Run" plays at 30 fps, every other clip at 25.
		if( name == "Run" )
			lwf.SetFrameRate( 30 );
		else
			lwf.SetFrameRate( 25 );
		
		GotoAndPlayMovie( "_root" , name , false );
	}
	
	public void PlayClip(string name, int frameRate)
	{
		CurrentClip = name;
		lwf.SetFrameRate( frameRate );
		GotoAndPlayMovie( "_root" , name , false );
	}
}
