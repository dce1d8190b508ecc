using System;

// The fields that armor, weapon and battle-item table rows share: code, name, unlock level and price.
[Serializable]
public class BaseItemInfo {
	public int code;
	public string name;
	public int heroLevel;
	public int sector;
	public int buyCash;
	public int buyGold;
	public int multiBundle;
}
