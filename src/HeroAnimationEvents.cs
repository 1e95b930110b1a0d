/*
 * Receives hero Animator events: each Stop method clears one Animator bool, and all except
 * StopHurtingMagically send the stored callback. Unlike Hero, this class never clears the
 * callback, so every later event sends it again until it is replaced.
 */
using UnityEngine;

public class HeroAnimationEvents : MonoBehaviour {
	
	private Animator anim;

	public CallBackObject callback;

	private void Start () {
		anim = GetComponent<Animator>();
	} 

	private void Update () {
	}
	
	private void StopAttacking(){
		anim.SetBool("Attacking", false);
		CallCallbackMethod();
	}

	private void StopWalking(){
		
		anim.SetBool("Walking", false);
		CallCallbackMethod();
	}

	private void StopMegaAttacking(){
		
		anim.SetBool("MegaAttacking", false);
		CallCallbackMethod();
	}
	
	private void StopBlocking(){
		
		anim.SetBool("Hurting", false);
		CallCallbackMethod();
	}
	
	private void StopPowerAttacking(){
		
		anim.SetBool("PowerAttacking", false);
		CallCallbackMethod();
	}

	private void StopHurtingMagically(){
		
		anim.SetBool("HurtingMagically", false);
	}

	private void CallCallbackMethod(){
		if(callback != null){
			Debug.Log("callback called " + callback.methodName);
			callback.recieverObject.SendMessage(callback.methodName);
		}
	}
}
