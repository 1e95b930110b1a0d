/*
 * Drives a tutorial mentor dialog. Each public cue method loads one or two lines into the parallel
 * text and delayText arrays. It then starts ShowAvatarAndCalloutCoroutine with the name of a
 * method to call afterwards. That coroutine slides the panel in and opens the callout, scroll,
 * ribbon and whichever of the OK or armory buttons is active. It then hands off to
 * StartTextAnimation, which records the callback name and runs StartTextAnimationCoroutine. The
 * text coroutine shows each line for its delay or until tapped is set, reverses the entrance, and
 * finally sends the callback name as a message to the game manager's GameObject unless it is
 * "Nothing".
 */
using UnityEngine;
using System.Collections;

public class IntroTutorialDialog : MonoBehaviour {
	private UILabel label;
	/// <summary>
	/// Lines shown in order by StartTextAnimationCoroutine, where entry i stays up for delayText[i]
	/// seconds, so delayText must have at least as many entries as text.
	/// </summary>
	public string[] text;
	public float[] delayText;
	/// <summary>
	/// Set from outside to cut the current line short; StartTextAnimationCoroutine clears it when
	/// it acts on it, and nothing else in this class clears it.
	/// </summary>
	public bool tapped;
	private GameObject avatar;
	private GameObject callout;
	private GameObject scroll;
	private GameObject ribbon;
  /// <summary>
  /// The entrance and exit coroutines animate ok if it is active and armory otherwise, so which of
  /// the two is active decides which button appears.
  /// </summary>
  private GameObject ok;
  private GameObject armory;

  /// <summary>
  /// Name of the method the current dialog sends when it closes; "Nothing" is the value
  /// StartTextAnimationCoroutine checks to skip the message.
  /// </summary>
  public string currentCallbackMethod = "Nothing";
	
	void Awake() {
		label = gameObject.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
		callout = gameObject.transform.FindChild("Callout").gameObject;
		avatar = gameObject.transform.FindChild("Avatar").gameObject;
    ok = gameObject.transform.FindChild("OkTutorial").gameObject;
    armory = gameObject.transform.FindChild("OkArmory").gameObject;
    // Starts hidden so dialogs show the OK button; only ShowArmoryDirection switches to this one.
    armory.SetActive(false);
		scroll = gameObject.transform.FindChild ("Scroll").gameObject;
		ribbon = scroll.transform.FindChild("Ribbon").gameObject;
		
		// Two slots fit the greeting pair; several cue methods below write both slots without
		// reallocating.
		text = new string[2];
		delayText = new float[2];

		text[0] = "Greetings! Prince of Isenberg";
		delayText[0] = 3f;
		text[1] = "I am here to train you\n in battlecraft against the low life\norcs, goblins and the likes";
		delayText[1] = 3f;
	}
	
  // Update is called once per frame
  void Update () {
  }

	public void Match3Complete() {
		// Reuses the current arrays and fills both slots, so they must still hold two entries
		// here, as Awake leaves them; the one-line cues below replace them with length-1 arrays.
		text[0] = "Awesome! You just matched 3 pegs in a row.";
		delayText[0] = 3f;
		text[1] = "By matching pegs, you attack the enemy. Now let's match 4 pegs together to strike even harder.";
		delayText[1] = 7f;
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostMatch3AnimationsComplete");
	}
	
  public void Match4Complete() {
		text[0] = "Matching 4 pegs gives you a Line destroyer peg.";
		delayText[0] = 3f;
		text[1] = "Let's match this special peg to destroy a complete line of pegs.";
		delayText[1] = 4f;
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostMatch4AnimationsComplete");
	}
	
	public void Match4BurstComplete() {
		text[0] = "Whoa! You shall bring great fortune to the king.";
		delayText[0] = 4f;
		text[1] = "Time to revise. Match 3 pegs again to hurt the dummy. No hints this time.";
		delayText[1] = 5f;
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostMatch4BurstAnimationsComplete");
	}
	
	public void Match3ReiterateComplete() {
		// Fresh one-slot arrays make the text loop show a single line.
		text = new string[1];
		delayText = new float[1];
		text[0] = "Good Job! You're on the roll. Now match 4 pegs again to bring this dummy down.";
		delayText[0] = 6f;
		// Leaves the dummy on a fifth of its health, e.g. a totalHealth of 500 gives currentHealth
		// 100, then puts it idle.
		GameDirector.instance.GetManager().combatManager.LevelWaves[0].Enemies[0].currentHealth = 
		GameDirector.instance.GetManager().combatManager.LevelWaves[0].Enemies[0].enemyModel.totalHealth * 0.2f;
		GameDirector.instance.GetManager().combatManager.LevelWaves[0].Enemies[0].SetIdle();
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostMatch3ReiterateAnimationsComplete");
	}
	
	public void Match4ReiterateComplete() {
		text = new string[1];
		delayText = new float[1];
		text[0] = "Marvellous Commander! Let's move ahead.";
		delayText[0] = 2f;
		CombatManager combatManager = GameDirector.instance.GetManager().combatManager;
		
		// Forces the dummy dead and wave 0 cleared, and moves the combat manager on to wave 1 with
		// the first enemy selected, without any damage being dealt.
		combatManager.LevelWaves[0].Enemies[0].currentHealth = 0;
		combatManager.LevelWaves[0].Enemies[0].isDead = true;
		combatManager.LevelWaves[0].Enemies[0].SetIdle();
		combatManager.LevelWaves[0].IsCleared = true;
		combatManager.SelectedEnemyIndex = 0;
		combatManager.CurrentWaveIndex = 1;
		// As at any wave's end, the board takes no touch until PrepareForNextWave.
		BoardOperations.instance.IsBoardTouchEnabled = false;
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostMatch4ReiterateAnimationsComplete");
	}
		
	public void RemindMatch4() {
		text = new string[1];
		delayText = new float[1];
		text[0] = "You can move any peg to create your desired match. Now match 4 pegs to destroy the dummy.";
		delayText[0] = 7f;
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostRemindMatch4");
	}
	
	public void ShowHealthbarTutorial() {
		// Only text is reallocated. delayText keeps its current array and just slot 0 is
		// overwritten, which is enough because the loop reads only as many delays as there are
		// lines.
		text = new string[1];
		text[0] = "The red bar on the right denotes the enemy's health. Make matches to hurt and destroy this dummy.";
		delayText[0] = 7f;
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "HealthbarTutorialComplete");
	}
	
	
	public void ShowAvatarAndCallout() {
		text[0] = "Greetings Knight! Before leaving for the battlefield, how about honing your skills a bit?";
		delayText[0] = 7f;
		text[1] = "I'm your mentor here. Step ahead towards the training area.";
		delayText[1] = 6f;
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "IntroAnimationsComplete");
	}
	
	public void RealEnemyIntro() {
		text = new string[1];
		delayText = new float[1];
		text[0] = "Now you are up against our real foes. Be careful!";
		delayText[0] = 4f;
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostRealEnemyIntro");
	}
	
	public void EnemyAttack() {
		text = new string[1];
		delayText = new float[1];
		text[0] = "Notice that the real enemy attacks for every move you make. Let's plan a better move.";
		delayText[0] = 7f;
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostEnemyAttackAnimation");
	}
	
	public void InvalidMove() {
		text = new string[1];
		delayText = new float[1];
		text[0] = "Oh! The enemy attacks even when we do not match pegs. Here's how we can turn it to our advantage.";
		delayText[0] = 8f;
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostInvalidMoveAnimation");
	}
	
	public void Match5() {
		text = new string[1];
		delayText = new float[1];
		text[0] = "Matching 5 pegs gives you a Color Destroyer peg. Swap it with any peg to destroy all pegs of that color.";
		delayText[0] = 8f;
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostMatch5Animation");
	}
	
	public void Match5Burst() {
		text = new string[1];
		delayText = new float[1];
		text[0] = "Did you see the damage you dealt? A bigger move really pays out.";
		delayText[0] = 6f;
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostMatch5BurstAnimation");
	}
	
	public void Match5L() {
		text = new string[1];
		delayText = new float[1];
		text[0] = "Match 5 pegs in an L shape to make the Blast Peg.";
		delayText[0] = 4f;
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostMatch5L");
	}
	
	public void Match5LBurst() {
		text = new string[1];
		delayText = new float[1];
		text[0] = "Match the Blast Peg to destroy all adjacent pegs.";
		delayText[0] = 4f;
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostMatch5LBurst");
	}
	
	public void TwoSpecialPegs() {
		text = new string[1];
		delayText = new float[1];
		text[0] = "You can match two special pegs to summon magical powers.";
		delayText[0] = 5f;
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostTwoSpecialPegs");
	}
	
	public void PostLightningBolt() {
		text = new string[1];
		delayText = new float[1];
		text[0] = "Try other combinations for powerful effects.";
		delayText[0] = 3f;
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostLightningBolt");
	}
	
	public void MultipleWaves() {
		text = new string[1];
		delayText = new float[1];
		text[0] = "This level has multiple waves of enemies. Clear all to be victorious.";
		delayText[0] = 5f;
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostMultipleWaves");
	}
	
	public void MultipleEnemies() {
		text = new string[1];
		delayText = new float[1];
		text[0] = "You can only attack the enemy who's right in front of you. Tap on the enemy to bring him forward.";
		delayText[0] = 8f;
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostMultipleEnemies");
	}
	
	public void EnemyStats() {
		text = new string[1];
		delayText = new float[1];
		text[0] = "Double tap on enemy to view his stats. You've got to carefully choose the enemy you eliminiate first.";
		delayText[0] = 9f;
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostEnemyStats");
	}
	
  public void ShowArmoryDirection() {
    text = new string[1];
		delayText = new float[1];
		text[0] = "Oh, Seems like enemies are getting stronger. Head to the armory, upgrade your weapon and fight again to the victory.";
    // Hiding ok makes both coroutines animate armory instead. Nothing in this class turns ok back
    // on, so later dialogs keep the armory button.
    ok.SetActive(false);
    armory.SetActive(true);
		delayText[0] = 19f;
		StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostShowArmoryDirection");
  }

    #region New Enemy Blocker Campaign Level
    public void BlockerDisablePegPreamble()
    {
        // Like ShowHealthbarTutorial, this keeps the existing delayText array and overwrites only
        // slot 0; the Blocker methods below do the same.
        text = new string[1];
        text[0] = "Watch Out ! The enemy has the ability to cast a new spell.";
        delayText[0] = 4.5f;
        StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostBlockerDisablePegPreamble");

    }
    public void BlockerDisablePegIntro()
    {
        text = new string[1];
        text[0] = "Oh, the enemy just blocked a peg. You cannot move it. Match to destroy it.";
        delayText[0] = 4.5f;
        StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostBlockerDisablePegIntro");
    }

    public void BlockerSwapPegPreamble()
    {
        text = new string[1];
        text[0] = "Watch Out ! The enemy has the ability to cast a new spell.";
        delayText[0] = 4.5f;
        StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostBlockerSwapPegPreamble");

    }

    public void BlockerSwapPegIntro()
    {
        text = new string[1];
        text[0] = "Woah, the enemy just swapped your perfectly placed pegs, match them quickly next time!";
        delayText[0] = 4.5f;
        StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostBlockerSwapPegIntro");
    }

    public void BlockerThugPegPreamble()
    {
        text = new string[1];
        text[0] = "Watch Out ! The enemy has the ability to cast a new spell.";
        delayText[0] = 4.5f;
        StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostBlockerThugPegPreamble");
    }

    public void BlockerThugPegIntro()
    {
        text = new string[1];
        text[0] = "Hurry! The enemy placed a bomb on your peg, match it before it explodes!";
        delayText[0] = 4.5f;
        StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostBlockerThugPegIntro");
    }

    public void BlockerHauntPegPreamble()
    {
        text = new string[1];
        text[0] = "Watch Out ! The enemy has the ability to cast a new spell.";
        delayText[0] = 4.5f;
        StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostBlockerHauntPegPreamble");
    }

    public void BlockerHauntPegIntro()
    {
        text = new string[1];
        text[0] = "Oh no, the enemy just cursed one of your pegs. Wait till the effect fades out to match it!";
        delayText[0] = 5f;
        StartCoroutine("ShowAvatarAndCalloutCoroutine", "PostBlockerHauntPegIntro");
    }

    #endregion

  /// <summary>
  /// callbackMethod is typed object to fit the string form of StartCoroutine, which passes one
  /// argument; it must hold a string, as StartTextAnimation casts it.
  /// </summary>
  IEnumerator ShowAvatarAndCalloutCoroutine(object callbackMethod) {
    SoundFxManager.instance.PlaySound(SoundFxManager.instance.ingameTutorialSlide);
    // Slides the whole panel to local x -25 in 0.35 s; the matching wait below lets the callout
    // open only after the slide ends.
    iTween.MoveTo(gameObject,iTween.Hash("position",new Vector3(-25f,-27.39f,-0.13f),"time",0.35f,"easetype",iTween.EaseType.linear,"islocal",true ) as Hashtable);
    yield return new WaitForSeconds(0.35f);
    iTween.ScaleTo(callout,iTween.Hash("scale",new Vector3(1,1,1),"time",0.3f,"easetype" , iTween.EaseType.easeOutBack) as Hashtable);
    // The scroll moves 0.61 left here and StartTextAnimationCoroutine moves it 0.61 right, so each
    // open and close pair returns it to where it began.
    iTween.MoveBy(scroll,iTween.Hash("amount",new Vector3(-0.61f,0,0),"time",0.3f,"easetype" , iTween.EaseType.easeOutBack) as Hashtable);
    yield return new WaitForSeconds(0.3f);

    // Grows whichever button is active, as ShowArmoryDirection leaves it.
    if(ok.activeSelf) {
      iTween.ScaleTo(ok,iTween.Hash("scale",new Vector3(1,1,1),"time",0.3f,"easetype" , iTween.EaseType.easeOutBack) as Hashtable);
    }else {
      iTween.ScaleTo(armory,iTween.Hash("scale",new Vector3(1,1,1),"time",0.3f,"easetype" , iTween.EaseType.easeOutBack) as Hashtable);
    }

    iTween.ScaleTo(ribbon,iTween.Hash("scale",new Vector3(1,1,1),"time",0.3f,"easetype" , iTween.EaseType.easeOutBack) as Hashtable);
    yield return new WaitForSeconds(0.3f);
    StartTextAnimation(callbackMethod);
    yield return null;
    
  }
  
	void StartTextAnimation(object callbackMethod) {
    // The cast throws if a non-string arrives; every caller here passes a string literal.
    currentCallbackMethod = (string)callbackMethod;
		StartCoroutine("StartTextAnimationCoroutine",callbackMethod);
	}
	
  IEnumerator StartTextAnimationCoroutine(object callbackMethod) {
    label.text = string.Empty;
    
    // Example: with delayText {3, 7} the first line stays about 3 s and the second about 7 s,
    // counted in frame time; a tap during the second ends it at once and the loop then exits.
    for(int i = 0; i < text.Length; i ++) {
      label.text = text[i];
      float delay = 0;
      
      while( delay < delayText[i]) {
        // A tap breaks out of only the current line's wait and resets the flag, so the next line
        // still gets its full delay. A tap set while no line is waiting carries over to the next
        // line shown.
        if(!tapped) {
        delay += Time.deltaTime;
        yield return null;
        } else {
          tapped = false;
          break;
        }
      }
    }
    
    label.text = string.Empty;
    
    if(ok.activeSelf) {
      // Collapsing the button to zero height lets the next entrance's ScaleTo to 1 grow it again.
      iTween.ScaleTo(ok,iTween.Hash("scale",new Vector3(1,0,1),"time",0.3f,"easetype" , iTween.EaseType.easeInBack) as Hashtable);
    }else {
      iTween.ScaleTo(armory,iTween.Hash("scale",new Vector3(1,0,1),"time",0.3f,"easetype" , iTween.EaseType.easeInBack) as Hashtable);
    }

    yield return new WaitForSeconds(0.3f);
    // The callout collapses on x, the axis the entrance scales back to 1.
    iTween.ScaleTo(callout,iTween.Hash("scale",new Vector3(0,1,1),"time",0.3f,"easetype" , iTween.EaseType.easeInBack) as Hashtable);
    iTween.MoveBy(scroll,iTween.Hash("amount",new Vector3(0.61f,0,0),"time",0.3f,"easetype" , iTween.EaseType.easeInBack) as Hashtable);
    yield return new WaitForSeconds(0.3f);
    SoundFxManager.instance.PlaySound(SoundFxManager.instance.ingameTutorialSlide);
    // Slides the panel back to local x 358.4; the wait below lets it finish before the callback
    // runs.
    iTween.MoveTo(gameObject,iTween.Hash("position",new Vector3(358.4f,-27.39f,-0.13f),"time",0.35f,"easetype",iTween.EaseType.linear,"islocal",true  ) as Hashtable);
    yield return new WaitForSeconds(0.35f);
    // The ribbon is reset without a tween so the next entrance's ScaleTo grows it from zero
    // height.
    ribbon.transform.localScale = new Vector3(1,0,1);
    
    // The check is by string, so a callback literally named Nothing is never sent. Otherwise
    // SendMessage calls the matching method on the components of the game manager's GameObject,
    // only after the dialog has fully left.
    if(callbackMethod.ToString() != "Nothing")
    {
      GameDirector.instance.gameManager.gameObject.SendMessage(callbackMethod.ToString());
    }
    
    
  }
}
