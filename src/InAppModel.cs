/*
 * Describes one purchasable pack (type, amount, cost and store identifier), filled from JSON
 * string fields or copied from another model. Fields absent from the JSON keep their previous
 * values.
 */
using UnityEngine;

public class InAppModel {

	public int inAppId;
	public InAppType inAppType;
	public int inAppAmount;
	public int inAppCost;
	public string inAppIdentifier;

	public InAppModel(){}
	
	public InAppModel(InAppModel u){
		inAppId = u.inAppId;
		inAppType = u.inAppType;
		inAppAmount = u.inAppAmount;
		inAppCost = u.inAppCost;
		inAppIdentifier = u.inAppIdentifier;
	}

	public string GetIdentifier(){
		return inAppIdentifier;
	}

	public void PopulateInAppModel(JSONObject selectedInApp){
		if(selectedInApp.HasField("InAppId")){
			inAppId = int.Parse(selectedInApp["InAppId"].str);
		}else{
		}
		if(selectedInApp.HasField("InAppType")){
			// The type arrives as integer text cast to the enum. Only Crystals and Coins change
			// the field; non-numeric text throws FormatException.
			if(((InAppType)int.Parse(selectedInApp["InAppType"].str)).Equals(InAppType.Crystals)){
				inAppType = InAppType.Crystals;
			}else if (((InAppType)int.Parse(selectedInApp["InAppType"].str)).Equals(InAppType.Coins)){
				inAppType = InAppType.Coins;
			}
		}else{
		}
		if(selectedInApp.HasField("InAppAmount")){
			inAppAmount = int.Parse(selectedInApp["InAppAmount"].str);
		}else{
		}
		if(selectedInApp.HasField("InAppCost")){
			inAppCost = int.Parse(selectedInApp["InAppCost"].str);
		}else{
		}
		if(selectedInApp.HasField("InAppIdentifier")){
			inAppIdentifier = selectedInApp["InAppIdentifier"].str;
		}else{
		}
	}
}
