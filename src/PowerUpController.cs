using UnityEngine;

/// <summary>
/// Sits on the power-up panel prefab (GameScenePrefabs.PowerUpUI) that SingleplayManager.PowerupUI
/// instantiates. Nothing calls into it yet.
/// </summary>
public class PowerUpController : MonoBehaviour {
}
