using UnityEngine;
using System.Collections;

/// <summary>
/// Swaps two pegs on the board: a swipe on a peg trades it with its neighbour in the swipe's
/// direction. The pair is traded back when it bursts nothing, an invalid move. Its object also
/// carries the SwapSpecialObjects component. Reached through instance.
/// </summary>
public class SwapTwoObject : MonoBehaviour
{
	public static SwapTwoObject instance = null;

	void Awake()
	{
		instance = this;
	}

	void OnEnable()
	{
		FingerGestures.OnFingerSwipe += FingerGestures_OnFingerSwipe;
	}

	void OnDisable()
	{
		FingerGestures.OnFingerSwipe -= FingerGestures_OnFingerSwipe;
	}

	/// <summary>
	/// A disabled peg cannot be moved, and the board takes no swipe while it is busy.
	/// </summary>
	void FingerGestures_OnFingerSwipe(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
	{
		GameObject picked = SampleBase.PickObject(startPos);
		PlayingObject first = picked != null ? picked.GetComponent<PlayingObject>() : null;
		if(!BoardOperations.instance.IsBoardTouchEnabled || first == null) {
			return;
		}
		// adjacentItems holds left, right, up, down.
		PlayingObject second = first.adjacentItems[direction == FingerGestures.SwipeDirection.Left ? 0 : direction == FingerGestures.SwipeDirection.Right ? 1 : direction == FingerGestures.SwipeDirection.Up ? 2 : 3];
		if(second != null && first.objectType != ObjectType.Disabled && second.objectType != ObjectType.Disabled) {
			StartCoroutine(SwapCoroutine(first, second));
		}
	}

	IEnumerator SwapCoroutine(PlayingObject first, PlayingObject second)
	{
		BoardOperations board = BoardOperations.instance;
		board.IsBoardTouchEnabled = false;
		SoundFxManager.instance.PlaySound(SoundFxManager.instance.swipe);
		yield return StartCoroutine(MovePegs(first, second));
		board.StartMove();
		if(!GetComponent<SwapSpecialObjects>().BurstSpecials(first, second) && !board.BurstMatches(first, second)) {
			yield return StartCoroutine(MovePegs(first, second));
			board.InvalidMove();
		}
	}

	/// <summary>
	/// Each peg slides to the other's place in SWAPPING_TIME, then the board trades them.
	/// </summary>
	IEnumerator MovePegs(PlayingObject first, PlayingObject second)
	{
		float time = GameDirector.instance.gameConstants.SWAPPING_TIME;
		iTween.MoveTo(first.gameObject, iTween.Hash("position", second.transform.position, "time", time, "easetype", iTween.EaseType.linear));
		iTween.MoveTo(second.gameObject, iTween.Hash("position", first.transform.position, "time", time, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds(time);
		BoardOperations.instance.SwapPegs(first, second);
	}
}
