/*
 * Sorts level-wave entries by ascending level number, then by ascending wave number within the
 * same level.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class LevelWaveOrderingClass : IComparer<LevelWaveModel> {
	
	public int Compare(LevelWaveModel x, LevelWaveModel y)
	{ 
        int returnValue = x.LevelNumber.CompareTo(y.LevelNumber); 
		if (returnValue == 0)
		{
			return x.WaveNumber.CompareTo(y.WaveNumber);
		}
		return returnValue;

    }
}
