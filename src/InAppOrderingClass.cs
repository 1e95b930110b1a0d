/*
 * Sorts in-app offers by ascending cost, and offers of equal cost by ascending amount, as an
 * IComparer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class InAppOrderingClass : IComparer<InAppModel> {
	
	public int Compare(InAppModel x, InAppModel y)
	{ 
        int returnValue = x.inAppCost.CompareTo(y.inAppCost); 
		if (returnValue == 0)
		{
			return x.inAppAmount.CompareTo(y.inAppAmount);
		}
		return returnValue; 
    }
}
