/*
 * Copies rows from several Parse classes into one JSON object and writes that JSON into an
 * existing Parse record. Start queues six class names and launches two independent coroutines.
 * BackupParseClasses collects those classes and hands the result to PostMetaOnServer;
 * BackupParseConfiguration does the same for the Configuration class and hands its result to
 * PostConfigOnServer. Each object becomes a JSON object of its column values as strings, grouped
 * in an array under its class name. Both post steps only update the first record their query
 * returns and never create one, while OnGUI shows a running log kept in errorText.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Parse;

public class KCMetaPost : MonoBehaviour {

	//A list is optional just to have a container for classes, you can manually do this one at a time too.
	public List<string> CLASSES_TO_BACKUP1 = new List<string>();
	public bool BackupConfiguration;
	private string objectId;
	/// <summary>
	/// PostMetaOnServer writes only into a MetaData record whose version column equals this string.
	/// </summary>
	public string metaVersion = "1.04";
	
	string errorText = string.Empty;

	/// <summary>
	/// The button only clears the log. The TextField's return value is discarded, so typed text
	/// does not stay.
	/// </summary>
	public	void OnGUI(){

		GUI.TextField (new Rect(10,10,200,1000),
		               errorText);
		if(GUI.Button(new Rect(300,10,150,150), "Send Query")){
			errorText = string.Empty;
		}

	}

	// Use this for initialization
	void Start () {
		// These names are appended to whatever the Inspector already put in the list.
		CLASSES_TO_BACKUP1.Add("Levels");
		CLASSES_TO_BACKUP1.Add("Heroes");
		CLASSES_TO_BACKUP1.Add("Enemies");
		CLASSES_TO_BACKUP1.Add("Upgrades");
		CLASSES_TO_BACKUP1.Add("InApps");
		CLASSES_TO_BACKUP1.Add("BalancingKnobs");
	
		// The two coroutines run side by side; neither waits for the other.
		StartCoroutine(BackupParseClasses(CLASSES_TO_BACKUP1));	
		
	StartCoroutine(BackupParseConfiguration());
	}
	
	
	
	
	IEnumerator BackupParseConfiguration(){
		
		List<string> configurationClass=new List<string>();
		configurationClass.Add("Configuration");
		
		
		JSONObject metaJson = new JSONObject(JSONObject.Type.OBJECT);

		int i = 0;
		foreach (string classToBackup in configurationClass) {

					var query = ParseObject.GetQuery (classToBackup);
			var t = query.FindAsync ();
			// Polls once per frame until the task completes or records an exception; the check
			// below then tells failure from success.
			while (t.Exception == null && !t.IsCompleted) {
				yield return null;
			}
			if (!t.IsFaulted && !t.IsCanceled) {
				
				print ("Backing up");
				IEnumerable<ParseObject> results = t.Result;
				JSONObject arrayOfObjects = new JSONObject (JSONObject.Type.ARRAY);
				foreach (var obj in results) {
					JSONObject parseObjectJson = new JSONObject (JSONObject.Type.OBJECT);
					//We loop for each column of the class and read the data
					foreach (string key in obj.Keys) {
						parseObjectJson.AddField (key, obj [key].ToString ());
						// updatedAt is added inside the column loop, so it is added once for each
						// column of the object.
						parseObjectJson.AddField ("updatedAt", obj.UpdatedAt.ToString ());
					}
					arrayOfObjects.Add (parseObjectJson);
				}
				//Add this class objects to the main Json which we would be pushing to the server
				if (results.Count () > 0) {
					metaJson.AddField (results.ElementAt (0).ClassName, arrayOfObjects);
				}

				i++;
				// With a single class this is true after its one success; a failed query skips the
				// post, and nothing retries it.
				if (i == configurationClass.Count) {
					//Posting meta on server
				print(metaJson.ToString());
						StartCoroutine (PostConfigOnServer (metaJson.ToString ()));
				}
			} else {
				print("Meta, Backup not complete");
			}
		}

		yield return null;
	}
	
	
	

	IEnumerator BackupParseClasses(List<string> classesToBackup) {

		// Waits 5 seconds before the first query and 1 second before each class; polling also
		// steps in 1-second intervals.
		yield return new WaitForSeconds(5.0f);

		JSONObject metaJson = new JSONObject (JSONObject.Type.OBJECT);

		int i = 0;
		foreach (string classToBackup in classesToBackup) {

				yield return new WaitForSeconds(1.0f);

				var query = ParseObject.GetQuery (classToBackup);
				// At most 300 rows per class are read.
				query = query.Limit (300);
				var t = query.FindAsync ();
				while (t.Exception == null && !t.IsCompleted) {
						yield return new WaitForSeconds(1.0f);
				}
				if (!t.IsFaulted && !t.IsCanceled) {
					
						print ("Backing up");
						errorText += "backing up\n";
						IEnumerable<ParseObject> results = t.Result;
						JSONObject arrayOfObjects = new JSONObject (JSONObject.Type.ARRAY);
						foreach (var obj in results) {
								JSONObject parseObjectJson = new JSONObject (JSONObject.Type.OBJECT);
								//We loop for each column of the class and read the data
								foreach (string key in obj.Keys) {
										parseObjectJson.AddField (key, obj [key].ToString ());
								}
								arrayOfObjects.Add (parseObjectJson);
						}
						//Add this class objects to the main Json which we would be pushing to the server
						if (results.Count () > 0) {
								metaJson.AddField (results.ElementAt (0).ClassName, arrayOfObjects);
						}
	
						i++;
						// i counts successful classes, and a failure ends the run, so reaching the
						// count means every class was read.
						if (i == classesToBackup.Count) {
								//Posting meta on server
								print(metaJson.ToString());
								StartCoroutine (PostMetaOnServer (metaJson.ToString ()));
						}
				} else {

						errorText += "meta, backup not complete\n";
						// A failed class starts a whole new backup of CLASSES_TO_BACKUP1 and ends
						// this run, so only one backup runs at a time and only it posts.
						StartCoroutine(BackupParseClasses(CLASSES_TO_BACKUP1));
						print("Meta, Backup not complete");
						yield break;
				}
				
		}

		yield return null;
	}
	
	
	/// <summary>
	/// Looks up the record by version, replaces its data column with the JSON text and saves it.
	/// The save's outcome is only logged in a continuation, and the coroutine does not wait for it.
	/// </summary>
	IEnumerator PostMetaOnServer(string metaJson) {
		
		var query = ParseObject.GetQuery ("MetaData").WhereEqualTo("version", metaVersion);
		var t = query.FindAsync ();
		while (t.Exception == null && !t.IsCompleted) {
			yield return null;
		}
		if (!t.IsFaulted && !t.IsCanceled) {
			
			IEnumerable<ParseObject> parseObjects = t.Result;
			
			ArrayList array = new ArrayList ();
			foreach (var obj in parseObjects) {
				array.Add (obj);
			}
			if (array.Count > 0) {
				
				print ("Meta fetched");
				
				ParseObject _parseObject = array [0] as ParseObject;
				_parseObject ["data"] = metaJson;
				_parseObject.SaveAsync ().ContinueWith (task => {
					if (task.IsCanceled) {
						print ("Save Was cancelled");
					} else if (task.IsFaulted) {
						print ("Save Was Faulted");
					} else {
						print ("the object was saved successfully.");
					}
				});
				
			} else {
				print ("Meta posting incomplete");
			}

		} else {
			print ("Meta posting incomplete 1");
		}

	}
	
	IEnumerator PostConfigOnServer(string metaJson) {
		
		// The target is the first Configurations record, found with no filter.
		var query = ParseObject.GetQuery ("Configurations");
		var t = query.FindAsync ();
		while (t.Exception == null && !t.IsCompleted) {
			yield return null;
		}
		if (!t.IsFaulted && !t.IsCanceled) {
			
			IEnumerable<ParseObject> parseObjects = t.Result;
			
			ArrayList array = new ArrayList ();
			foreach (var obj in parseObjects) {
				array.Add (obj);
			}
			if (array.Count > 0) {
				
				print ("Config fetched");
				
				ParseObject _parseObject = array [0] as ParseObject;
				_parseObject ["data"] = metaJson;

				_parseObject.SaveAsync ().ContinueWith (task => {
					if (task.IsCanceled) {
						print ("Save Was cancelled");
					} else if (task.IsFaulted) {
						print ("Save Was Faulted");
					} else {
						print ("the object was saved successfully.");
					}
				});
				
			} else {
						print ("Config posting incomplete");
				}
			
		} else {
					print ("Config posting incomplete 1");
		}
		
	}
	

}
