/*
 * Two comparers for upgrade models: one orders by unlock level and the other by upgrade id, and
 * both break ties by upgrade type, all ascending.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UpgradeOrderingClass : IComparer<UpgradeModel> {
	
	public int Compare(UpgradeModel x, UpgradeModel y)
	{ 
        // E.g. unlock levels 3 and 5 put 3 first, whatever the type.
        int returnValue = x.unlockLevel.CompareTo(y.unlockLevel); 
		if (returnValue == 0)
		{
			return x.upgradeType.CompareTo(y.upgradeType);
		}
		return returnValue;

    }
}


public class UpgradeOrderingClassById : IComparer<UpgradeModel> {
	
	public int Compare(UpgradeModel x, UpgradeModel y)
	{ 
        int returnValue = x.upgradeId.CompareTo(y.upgradeId); 
		if (returnValue == 0)
		{
			return x.upgradeType.CompareTo(y.upgradeType);
		}
		return returnValue;

    }
}
