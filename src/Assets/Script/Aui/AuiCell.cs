using UnityEngine;

// One frame of a sprite sheet: the part of the atlas texture (uv rectangle) and its size in pixels.
public class AuiCell : MonoBehaviour
{
	public Rect uv = new Rect(0, 0, 1, 1);
	public Vector2 size = new Vector2(1, 1);
}
