using UnityEngine;
using System.Collections.Generic;

// A sprite of the Aui kit: shows one of its cells; a crop (0..1 of the width and height) cuts it, for bars.
public class AuiSprite : MonoBehaviour
{
	public List<AuiCell> cells = new List<AuiCell>() { null };
	public int frame;
	public bool isCrop;
	public Rect crop = new Rect(0, 0, 1, 1);

	public AuiCell currentCell
	{
		get { return (cells != null && frame >= 0 && frame < cells.Count) ? cells[frame] : null; }
	}

	public void SetFrame(int frame)
	{
		this.frame = frame;
	}
}
