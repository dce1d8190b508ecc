// One row of the armor table: the hero's suit, its icon (hero model) code, upgrade level and stats.
public class ArmorInfo : BaseItemInfo {
	public int iconCode;
	public int upLevel;
	public int hp;
	public int defense;
	public int lucky;

	public float refillHp;
}
