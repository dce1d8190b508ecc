using UnityEngine;

// A sprite of the Aui kit: shows one of its cells; a crop (0..1 of the width and height) cuts it, for bars.
public class AuiSprite : MonoBehaviour
{
	public AuiCell[] cells = new AuiCell[1];
	public int frame;
	public bool isCrop;
	public Rect crop = new Rect(0, 0, 1, 1);

	public AuiCell currentCell
	{
		get { return (cells != null && frame >= 0 && frame < cells.Length) ? cells[frame] : null; }
	}

	public void SetFrame(int frame)
	{
		this.frame = frame;
	}
}
