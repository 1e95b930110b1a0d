using UnityEngine;

/// <summary>
/// The enemy of the training level (GameScenePrefabs.EnemyTraining), set up by LevelLoader for
/// level 0. It behaves as any Enemy.
/// </summary>
public class EnemyTraining : Enemy {
}
