/*
 * Holds one building panel's icon, name, cost texts and build button.
 */
using UnityEngine;

public class UIBuildingPanel : AuiWindow {
	public AuiSprite iconBuilding;
	public TextMesh labelBuildingName;
	public TextMesh textMineral, textGas, textGold, textPeriod;
	public AuiButton buttonBuild;
}
