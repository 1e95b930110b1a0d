/// <summary>
/// Indexes UserModel's saved tutorial flags. SetTutorialCompletedForTutorialReplay resets
/// positions 0..5 when the training is replayed, so the training's six flags come first; the six
/// names SetTrainingTutorialsIncompleted lists are older names of the same six. GameConstants.
/// TUTORIAL_ENUM_COUNT is the member count, which sizes the flag array. New names go at the end
/// so that saved flags keep their positions.
/// </summary>
public enum TutorialsEnum {
	// Training level (TrainingManager)
	Match3,
	Match3Reiterate,
	Match4,
	Match4Reiterate,
	Match4Burst,
	Healthbar,

	Tutorial_Target_Beggar = Match3,
	Tutorial_Target_Crystal = Match3Reiterate,
	Tutorial_Cleave_Beggars = Match4,
	Tutorial_Target_Child = Match4Reiterate,
	Tutorial_Leap = Match4Burst,
	Torch_Lighting = Healthbar,

	Level_1_Multiple_Enemies_Swirl,
	Level_1_Multiple_Enemies_Leap,
	Level_1_Woman_And_Truck,
	Level_1_Pistol,
	Level_1_Crystal,
	Level_1_Beggar_And_Bat,
	Level_2_Boss_Tutorial,
	Trap_Door,
	Boss_Stunning,

	// Levels 1 to 5 (SingleplayManager)
	RealEnemyIntro,
	EnemyAttack,
	InvalidMoves,
	Match5,
	Match5Burst,
	Match5L,
	Match5LBurst,
	Match5LT,
	LightningBolt,
	MultipleWaves,
	MultipleEnemies,
	EnemyStats,

	Inventory,

	// Blockers (SingleplayManager, BlockersManager)
	BlockerDisablePegPreamble,
	BlockerDisablePegIntro,
	BlockerSwapPegPreamble,
	BlockerSwapPegIntro,
	BlockerThugPegPreamble,
	BlockerThugPegIntro,
	BlockerHauntPegPreamble,
	BlockerHauntPegIntro
}
