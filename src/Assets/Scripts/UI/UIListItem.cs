/*
 * Holds the sprites and texts for one shop list row, plus its item code, which is set in code.
 */
using UnityEngine;


public class UIListItem : MonoBehaviour {
	public AuiSprite iconProduct;
	public AuiSprite iconCurrency;
	public AuiSprite iconEquipped;
	public AuiSprite iconUpgrade;
	public AuiSprite iconLock;
	public TextMesh textInven;
	public TextMesh textInvenShadow;
	public TextMesh textName;
	public TextMesh textBundle;

	[HideInInspector]
	public int code;
}
