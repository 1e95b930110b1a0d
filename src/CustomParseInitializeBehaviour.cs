using UnityEngine;
using Parse;

public class CustomParseInitializeBehaviour : ParseInitializeBehaviour {
	
	// pick your environment
	public bool isProduction;
	
	// fill in with your Parse Application ID and .Net key
	public string devApplicationID;
	public string devDotnetKey;
	
	// fill in with the values you got from your production project
	public string prodApplicationID;
	public string prodDotnetKey;
	
	public override void Awake ()
	{
		if (isProduction) {
			applicationID = prodApplicationID;
			dotnetKey = prodDotnetKey;
		} else {
			applicationID = devApplicationID;
			dotnetKey = devDotnetKey;
		}
		
		// Credentials are assigned first because base.Awake initializes Parse with whatever
		// applicationID and dotnetKey hold.
		base.Awake ();
	}
}
