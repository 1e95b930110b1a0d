using UnityEngine;

/// <summary>
/// The training dummy (GameScenePrefabs.EnemyTraining) that LevelLoader sets up for level 0. It
/// takes hits as any Enemy, but it is given no animation by LevelLoader, so it loads its own, and
/// it never hits back: its turn passes at once.
/// </summary>
public class EnemyTraining : Enemy {

	void Start()
	{
		lwf = transform.FindChild("knight1").gameObject.AddComponent<LWFSampleObject>();
		lwf.LoadLWFObject();
		SetEventHandlers();
	}

	public override void Attack()
	{
		CallCallbackMethod();
	}
}
