/*
 * Describes a downloadable character asset and converts it to and from a JSON object.
 * CreateJsonObject writes each field as a string, and PopulateCharacterAssetsModel parses the same
 * keys back, so the key names in both must stay in step.
 */
using System;
using System.Globalization;

public class CharacterAssetsModel
{
	public float id;
	public string characterType;
	public UnityEngine.AssetBundle assetBundle;
	public string assetUrl;
	public string fileName;
	public string assetMeta;
	public int version;
	public DateTime modifiedDate;
	public float gameVersion;
	
	public CharacterAssetsModel(){}
	
	/// <summary>
	/// Copies each field; the copy shares the same AssetBundle reference rather than a duplicate.
	/// </summary>
	public CharacterAssetsModel(CharacterAssetsModel c){
		this.id = c.id;
		this.characterType = c.characterType;
		this.assetBundle = c.assetBundle;
		this.assetUrl = c.assetUrl;
		this.fileName = c.fileName;
		this.version = c.version;
		this.gameVersion = c.gameVersion;
		this.assetMeta = c.assetMeta;
		this.modifiedDate = c.modifiedDate;
	}
	
	/// <summary>
	/// All values are written as strings; a null string field is written as an empty string.
	/// </summary>
	public JSONObject CreateJsonObject()
	{
		JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
		// Invariant culture keeps a dot as the decimal separator, so 1.5 stays 1.5 rather than
		// 1,5, matching the invariant parse below.
		obj.AddField("Id", this.id.ToString(CultureInfo.InvariantCulture));
		obj.AddField("CharacterType", this.characterType);
		obj.AddField("AssetUrl", this.assetUrl);
		obj.AddField("FileName", this.fileName);
		obj.AddField("Version", this.version.ToString());
		obj.AddField("GameVersion", this.gameVersion.ToString(CultureInfo.InvariantCulture));
		obj.AddField("AssetMeta", this.assetMeta);
		// Written under updatedAt, the key PopulateCharacterAssetsModel reads it back from.
		obj.AddField("updatedAt", this.modifiedDate.ToString());
		
		return obj;
	}
	
	/// <summary>
	/// Only keys that are present overwrite fields, so missing keys keep their current values; a
	/// number or date string that does not parse throws a FormatException.
	/// </summary>
	public void PopulateCharacterAssetsModel(JSONObject selectedCharacterAssets){
		if(selectedCharacterAssets.HasField("Id"))
		{
			this.id = float.Parse(selectedCharacterAssets["Id"].str, CultureInfo.InvariantCulture);
		}
		if(selectedCharacterAssets.HasField("CharacterType"))
		{
			this.characterType = selectedCharacterAssets["CharacterType"].str;
		}
		if(selectedCharacterAssets.HasField("AssetUrl"))
		{
			this.assetUrl = selectedCharacterAssets["AssetUrl"].str;
		}
		if(selectedCharacterAssets.HasField("FileName"))
		{
			this.fileName = selectedCharacterAssets["FileName"].str;
		}
		if(selectedCharacterAssets.HasField("Version"))
		{
			this.version = int.Parse(selectedCharacterAssets["Version"].str);
		}
		if(selectedCharacterAssets.HasField("GameVersion"))
		{
			this.gameVersion = float.Parse(selectedCharacterAssets["GameVersion"].str, CultureInfo.InvariantCulture);
		}
		if(selectedCharacterAssets.HasField("AssetMeta"))
		{
			this.assetMeta = selectedCharacterAssets["AssetMeta"].str;
		}
		if(selectedCharacterAssets.HasField("updatedAt"))
		{
			// Both sides use the current culture's default date format, which holds no fractions
			// of a second, so a round trip keeps whole seconds only.
			this.modifiedDate = System.DateTime.Parse(selectedCharacterAssets["updatedAt"].str);
		}
	}
}
