/*
 * Declares an LWFObject subtype that adds no members of its own.
 */
using UnityEngine;

public class LWFAnimator : LWFObject {
	}
