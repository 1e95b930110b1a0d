/*
 * Runs a three-hero selection carousel. Left and right clicks rotate three slot objects with
 * iTween, the centered one is passed to the level-selection controller, and a hero is spawned
 * under each slot shortly after start. Warrior is indexed by screen slot (0 left, 1 center, 2
 * right), so each rotation both tweens the objects and reorders the array. The anim flag blocks
 * new rotations until the tween callback runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LWF;

public class WarriorAnimationController : MonoBehaviour {
	
	public GameObject LeftWarrior;
	public GameObject CenterWarrior;
	public GameObject RightWarrior;
	private GameObject tempObj;
	/// <summary>
	/// Index 1 always holds whichever object is centered.
	/// </summary>
	private GameObject[] Warrior = new GameObject[3];
	private bool anim = true;
	private float time = 0.4f;
	/// <summary>
	/// Taken from the left and center objects in Start.
	/// </summary>
	private Vector3 MinSize, MaxSize;
	private Vector3 position0;
	private Vector3 position1;
	private Vector3 position2;
	public GameObject Offset;
	public GameObject HeroSpawnCenter;
	public GameObject HeroSpawnLeft;
	public GameObject HeroSpawnRight;
	public GameObject Hero_0_locked;
	public GameObject Hero_2_locked;
	
	
	// Use this for initialization
	void Start () 
	{
		Hero_0_locked.SetActive(false);
		Hero_2_locked.SetActive(false);
		
		Warrior[0] = LeftWarrior;
		Warrior[1] = CenterWarrior;
		Warrior[2] = RightWarrior;
		
		// The coroutine waits first, so the positions and scales below are captured before any
		// hero spawns.
		StartCoroutine("LoadHeroes");
		
		position0 = LeftWarrior.transform.localPosition;
		position1 = CenterWarrior.transform.localPosition;
		position2 = RightWarrior.transform.localPosition;
		
		MinSize =  LeftWarrior.transform.localScale;
		MaxSize = CenterWarrior.transform.localScale;
		
		updateSelectedWarrior();
		
		// Confines the camera named LWF Camera to the viewport band from 0.678 to 0.848 of its
		// height, drawn at depth 2.
		Camera cam = GameObject.Find("LWF Camera").camera;
		cam.rect = new Rect(cam.rect.x , 0.678f, cam.rect.width, 0.17f);
		cam.depth = 2;
	}
	
	
	
	/// <summary>
	/// Spawns hero 1 at 1.0 s, hero 2 at 1.2 s and hero 0 at 1.4 s after start, each with a whoosh
	/// sound.
	/// </summary>
	IEnumerator LoadHeroes()
	{
		yield return new WaitForSeconds(0.8f);

		yield return new WaitForSeconds(.2f);
		LoadHero(1);
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.loadingScreenWoosh);

		yield return new WaitForSeconds(.2f);
		LoadHero(2);
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.loadingScreenWoosh);
		
		yield return new WaitForSeconds(.2f);
		LoadHero(0);
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.loadingScreenWoosh);

		yield return null;
	}

	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Left moves to center and grows, center moves right, and right wraps to left. The click sound
	/// plays even while a rotation is still running.
	/// </summary>
	public void onRightClick()
	{
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
		if( anim )
		{
			
			iTween.Defaults.easeType = iTween.EaseType.easeOutQuad;
			// Only this tween calls back, so OnAnimEnd runs once per rotation.
			iTween.MoveTo(Warrior[0], iTween.Hash("position",position1, "time", time, "looptype", iTween.LoopType.none, "islocal", true, "oncompletetarget", this.gameObject, "oncomplete", "OnAnimEnd"));
			iTween.ScaleTo(Warrior[0], iTween.Hash("scale",MaxSize, "time", time, "looptype", iTween.LoopType.none, "islocal", true));
			
			iTween.MoveTo(Warrior[1], iTween.Hash("position",position2, "time", time, "looptype", iTween.LoopType.none, "islocal", true));
			iTween.ScaleTo(Warrior[1], iTween.Hash("scale",MinSize, "time", time, "looptype", iTween.LoopType.none, "islocal", true));

			iTween.MoveTo(Warrior[2], iTween.Hash("position",position0, "time", time, "looptype", iTween.LoopType.none, "islocal", true));
			iTween.ScaleTo(Warrior[2], iTween.Hash("scale",MinSize, "time", time, "looptype", iTween.LoopType.none, "islocal", true));

			// After the swap, new left is old right, new center is old left and new right is old
			// center.
			tempObj = Warrior[0];
			Warrior[0] = Warrior[2];
			Warrior[2] = Warrior[1];
			Warrior[1] = tempObj;
			
			
			
			anim = false;

		}
	}
	
	/// <summary>
	/// Mirror of onRightClick: right comes to center, center goes left, and left wraps to the
	/// right.
	/// </summary>
	public void onLeftClick()
	{
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.outgameButtonClick);
		if( anim )
		{

			iTween.Defaults.easeType = iTween.EaseType.easeOutQuad;
			iTween.MoveTo(Warrior[0], iTween.Hash("position",position2, "time", time, "looptype", iTween.LoopType.none, "islocal", true, "oncompletetarget", this.gameObject, "oncomplete", "OnAnimEnd"));
			iTween.ScaleTo(Warrior[0], iTween.Hash("scale",MinSize, "time", time, "looptype", iTween.LoopType.none, "islocal", true));
			
			iTween.MoveTo(Warrior[1], iTween.Hash("position",position0, "time", time, "looptype", iTween.LoopType.none, "islocal", true));
			iTween.ScaleTo(Warrior[1], iTween.Hash("scale",MinSize, "time", time, "looptype", iTween.LoopType.none, "islocal", true));

			iTween.MoveTo(Warrior[2], iTween.Hash("position",position1, "time", time, "looptype", iTween.LoopType.none, "islocal", true));
			iTween.ScaleTo(Warrior[2], iTween.Hash("scale",MaxSize, "time", time, "looptype", iTween.LoopType.none, "islocal", true));

			tempObj = Warrior[0];
			Warrior[0] = Warrior[1];
			Warrior[1] = Warrior[2];
			Warrior[2] = tempObj;
			
			
			anim = false;
		}
	}
	
	/// <summary>
	/// The stats follow the new center only once the tween has ended.
	/// </summary>
	public void OnAnimEnd()
	{
		updateSelectedWarrior();
		
		//	update the Selected warrior to the buttons
		anim = true;
	}
	
	private void updateSelectedWarrior()
	{
		Offset.GetComponent<KCLevelSelectionController>().updateHeroStats(Warrior[1]);
		
		
	}

	public Hero LoadHero()
	{
		// Reads the fifth character of the tag, so tag hero2 gives 2; a shorter tag or a non-digit
		// in that place throws.
		int heroId = int.Parse(Warrior[1].gameObject.tag[4].ToString());
		return LoadHero(heroId);
	}

	public Hero LoadHero( int heroId )
	{
		int heroPosition = int.Parse( Warrior[1].gameObject.tag[4].ToString() );

		
		Vector3 heroSpawnPos = GameObject.Find ("HeroPosition").transform.position;
		

		if( heroId != heroPosition )
		{
			if( heroId > heroPosition )
				heroSpawnPos.x += 3.5f;
			else if( heroId < heroPosition )
				heroSpawnPos.x -= 3.5f;
		}
		// The hero is parented under the object tagged hero plus the id and zeroed there, so it
		// sits on that slot and moves with it.
		GameObject heroReference = ((GameObject)Instantiate(MapScenePrefabs.instance.Hero, heroSpawnPos, Quaternion.Euler(0,0,0)));
		heroReference.transform.parent = GameObject.FindGameObjectWithTag("hero" + heroId.ToString()).transform;
		heroReference.transform.localPosition = Vector3.zero;

		if(  heroId == heroPosition )
			heroReference.transform.localScale =  new Vector3(2455, 2455, 1);
		else
			heroReference.transform.localScale =  new Vector3(2455, 2455, 1);

		// Ids 0, 1 and 2 become Agility, Strength and Mage; any other id keeps the instantiated
		// name.
		if( heroId == 0 )
			heroReference.name = "AgilityHero";
		if( heroId == 1)
			heroReference.name = "StrengthHero";
		else if( heroId == 2)
			heroReference.name = "MageHero";			

		// The component is added before the child is renamed to the code name, because this lookup
		// needs the name knight1.
		LWFSampleObject lwfScript = heroReference.transform.FindChild("knight1").gameObject.AddComponent<LWFSampleObject>();
		Hero heroClass = heroReference.GetComponent<Hero>();
		heroClass.heroModel = GameDirector.instance.networkManager.metaManager.GetNewHeroWithHeroId(heroId);

		heroReference.transform.FindChild("knight1").gameObject.name = heroClass.heroModel.codeName;


		lwfScript.assetBundle = heroClass.heroModel.assetBundle;
		
		
		// Under 11 unlocked levels, heroes 0 and 2 get a 0.5 color transform and both overlays
		// show. From 11 to 30 only hero 2 does, and from 31 none do. With 20 levels unlocked, only
		// hero 2 is affected.
		if( GameDirector.instance.userModel.GetLevelsUnlocked() < 11)
		{
			if( heroId == 0 || heroId == 2)
			{
				ColorTransform clr = new LWF.ColorTransform(0.5f, 0.5f, 0.5f, 1.0f, 0, 0, 0, 0);
				lwfScript.SetColorTransform(clr);
				
				Hero_0_locked.SetActive(true);
				Hero_2_locked.SetActive(true);

			}
		}
		else if( GameDirector.instance.userModel.GetLevelsUnlocked() < 31)
		{
			if( heroId == 2)
			{
				ColorTransform clr = new LWF.ColorTransform(0.5f, 0.5f, 0.5f, 1.0f, 0, 0, 0, 0);
				lwfScript.SetColorTransform(clr);

				Hero_2_locked.SetActive(true);
			}
		}
		
		// The LWF object loads only after its asset bundle and color transform are set. The hero
		// then gets its LWF reference, its event handlers and full health.
		lwfScript.LoadLWFObject();
		heroClass.lwf = lwfScript;
		heroClass.SetEventHandlers();
		heroClass.currentHealth = heroClass.heroModel.totalHealth;
		
		return heroClass;

	}
	
	

}
