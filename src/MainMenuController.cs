/*
 * Handles the main menu buttons. Most of them set the GameDirector's playing mode, level and hero
 * and then have it load the Game scene. StartSelectedLevel reads the level from the LevelInput
 * field. A blank or missing field, or a number of 0 or less, selects training.
 */
using UnityEngine;
using System.IO;
using System;

public class MainMenuController : MonoBehaviour {
	private string profileFileName;		// The file in which to save our in-game name
	
	// Use this for initialization
	void Start () {
		// Set in Start, so SaveUserLocally relies on Start having run.
		profileFileName = Application.persistentDataPath + "/profile";
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void StartPlay()
	{
		// Invoke calls the method by name, so renaming StartPlayDelayed breaks this 0.1-second
		// delayed start.
		Invoke("StartPlayDelayed", 0.1f);
	}
	
	public void StartPlayDelayed()
	{
		GameDirector.instance.playingMode = PlayingMode.Single ;
		GameDirector.instance .LoadLevel ("Game");
	}
	
	public void StartMultiplay()
	{
		// Only the mode is set; no scene is loaded here.
		GameDirector.instance.playingMode = PlayingMode.Challenge ;

	}
	
	public void StartPendingGames()
	{
	}
	
	public void AskName()
	{
		var inputObj = GameObject.Find("NameInput");
		// Sets iTween's global default ease, which also applies to later tweens that don't give
		// one.
		iTween.Defaults.easeType = iTween.EaseType.easeInOutQuint;
		iTween.MoveTo(inputObj, new Vector3(4.20f, 0.0f, -5.74f), 0.5f);
		iTween.MoveBy(GameObject.Find("Play"), new Vector3(0.0f,  1.10f, 0.0f), 0.65f);
		iTween.MoveBy(GameObject.Find("Challenge"), new Vector3(0.0f,  -1.10f, 0.0f), 0.65f);
	}
	
	public void PlayGame()
	{
		var inputFieldNameLevel = GameObject.Find("LevelInput").transform.FindChild("Input").GetComponent<UIInput>();
		string levelString = inputFieldNameLevel.text.Trim();
		// Always starts level 1 with hero 1, whatever the input field holds.
		GameDirector.instance.currentLevel  = 1;
		GameDirector.instance.currentHero = 1;
		GameDirector.instance .LoadLevel ("Game");
	}
	
	public void StartSelectedLevel()
	{
		GameObject obj =  GameObject.Find("LevelInput");
		string levelString ;
		if(obj != null) {
			
			var inputFieldNameLevel = GameObject.Find("LevelInput").transform.FindChild("Input").GetComponent<UIInput>();
			levelString = inputFieldNameLevel.text.Trim();
		}
		else {
			levelString = string .Empty;
		}
		int currentLevel = 0;
		if (levelString == string .Empty)
		{
			currentLevel=0 ;
			GameDirector.instance.playingMode = PlayingMode.Training ;
		}
		else
		{
			// int.Parse throws on non-numeric text such as "abc".
			currentLevel= int.Parse (levelString );
			if (currentLevel <= 0)
			{
				GameDirector.instance.playingMode = PlayingMode.Training ;
			}
			else
			{
				GameDirector.instance.playingMode = PlayingMode.Single;
			}
		}
		
		
		
		// Negative input becomes 0, the training level chosen above.
		currentLevel = Mathf.Clamp (currentLevel,0,GameDirector .instance .configurations .TotalLevels);
		// Stores the clamped value, so an input of 99 with TotalLevels 30 starts level 30.
		GameDirector.instance.currentLevel  = currentLevel;
		GameDirector.instance.currentHero = 1;
		GameDirector.instance .LoadLevel ("Game");
	}
	
	public void StartMetaTest() {
		Application.LoadLevel ("MetaScene");
	}
	
	private void SaveUserLocally(string username)
	{
		// CreateText overwrites any existing profile, so the file holds only the latest name.
		StreamWriter writer = File.CreateText(profileFileName);
		writer.Write(username);
		writer.Close();
	}
}
