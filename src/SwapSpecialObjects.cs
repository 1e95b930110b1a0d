using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The swaps that need no line. Two special pegs traded burst both at once (PegDestroyer's batch
/// of two) and summon one of CombatManager's powers; a universal peg traded with a plain one
/// bursts every peg of that peg's colour.
/// CombatManager and PegDestroyer set callNow when the turn may go on: PegDestroyer when the
/// hero has nothing to attack with, and BoardOperations then ends the turn itself.
/// </summary>
public class SwapSpecialObjects : MonoBehaviour
{
	public bool callNow;

	/// <summary>
	/// The power a pair summons, by the kinds of its pegs (0 line: horizontal or vertical, 1 blast,
	/// 2 universal): line+line LightningBolt, line+blast MegaStrike, line+universal Stun,
	/// blast+blast WildBoars, blast+universal Miss, universal+universal EarthenSpirits.
	/// </summary>
	static readonly string[,] powers = {
		{ "LightningBolt", "MegaStrike", "Stun" },
		{ "MegaStrike", "WildBoars", "Miss" },
		{ "Stun", "Miss", "EarthenSpirits" }
	};

	/// <summary>
	/// False when the pair is no special swap, so that it must make a line.
	/// </summary>
	public bool BurstSpecials(PlayingObject first, PlayingObject second)
	{
		List<PlayingObject> batch = new List<PlayingObject>();
		if(IsSpecial(first) && IsSpecial(second)) {
			batch.Add(first);
			batch.Add(second);
			StartCoroutine(CastWhenSettled(powers[KindOf(first), KindOf(second)]));
		} else if(first.objectType == ObjectType.Universal || second.objectType == ObjectType.Universal) {
			PlayingObject universal = first.objectType == ObjectType.Universal ? first : second;
			int colour = (universal == first ? second : first).GetColour();
			batch.Add(universal);
			foreach(ColumnScript column in ColumnsManager.instance.gameColumns) {
				foreach(PlayingObject peg in column.playingObjectsScriptList) {
					if(peg.GetColour() == colour) {
						peg.burstBy = "Universal";
						batch.Add(peg);
					}
				}
			}
			SoundFxManager.instance.PlaySound(SoundFxManager.instance.universal);
		} else {
			return false;
		}
		batch[0].burstBy = "normal";
		if(batch.Count == 2) {
			batch[1].burstBy = "normal";
		}
		BoardOperations.instance.BurstBatch(batch, batch[0], batch.Count > 2);
		return true;
	}

	bool IsSpecial(PlayingObject peg)
	{
		return peg.objectType == ObjectType.Horizontal || peg.objectType == ObjectType.Vertical || peg.objectType == ObjectType.Blast || peg.objectType == ObjectType.Universal;
	}

	int KindOf(PlayingObject peg)
	{
		return peg.objectType == ObjectType.Blast ? 1 : peg.objectType == ObjectType.Universal ? 2 : 0;
	}

	/// <summary>
	/// The pair gives the hero nothing to attack with, so once the board has settled PegDestroyer
	/// sets callNow (or CombatManager does after the enemies' turn, when the refill made lines):
	/// the power is cast then, once. The greyout, whose collider keeps swipes off the board, is
	/// brought up first, so that the fade-out the enemies' turn began leaves it up until the power
	/// has played.
	/// </summary>
	IEnumerator CastWhenSettled(string power)
	{
		callNow = false;
		while(!callNow) {
			yield return null;
		}
		GameDirector.instance.GetManager().combatManager.GreyoutBoard();
		GameDirector.instance.GetManager().combatManager.SendMessage(power);
	}
}
