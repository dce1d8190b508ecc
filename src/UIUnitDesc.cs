/*
 * Groups the sprite, text, button and panel references of one unit description panel; it has no
 * logic of its own, only fields to set and read.
 */
using UnityEngine;

public class UIUnitDesc : MonoBehaviour {
	public AuiSprite	icon;
	public TextMesh		textName;
	
	public TextMesh		textLevel;
	public TextMesh		textLife;
	public TextMesh		textAttack;
	public TextMesh		textDefense;
	
	public TextMesh		textCount;
	public TextMesh		labelCount;
	public TextMesh		labelLevel;
	
	public TextMesh		textWorking;
	public AuiButton	buttonAction;
	
	public TextMesh		textUnlockCash;
	public AuiButton	buttonUnlock;
	public GameObject	panelLock;
	public GameObject	panelUnlock;
	
	public TextMesh		labelUpgrade;
	public TextMesh		labelRecruit;
	
	public GameObject	panelUnknown;
}
