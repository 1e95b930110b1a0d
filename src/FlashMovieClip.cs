/*
 * Serializable record of a clip's name, linkage, frame rate and wrap mode.
 */
using UnityEngine;

[System.Serializable]
public class FlashMovieClip {
	public string		clipName;
	public string		ASLinkage;
	public float		frameRate;
	public WrapMode	wrapMode;
}
