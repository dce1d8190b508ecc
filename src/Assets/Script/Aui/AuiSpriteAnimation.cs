/*
 * Steps its sprite through the cells by time since level load, counting from when StartAnimation
 * shows the object. A one-shot run stops after the last cell, and may hide the object.
 */
using UnityEngine;

// Plays the cells of its sprite one after another, once or in a loop.
public class AuiSpriteAnimation : MonoBehaviour
{
	public AuiSprite sprite;
	public float frameTime = 0.1f;
	bool isPlaying;
	bool isLoop;
	bool isHideAtEnd;
	float startTime;

	public void StartAnimation(bool loop, bool hideAtEnd)
	{
		isLoop = loop;
		isHideAtEnd = hideAtEnd;
		startTime = Time.timeSinceLevelLoad;
		isPlaying = true;
		gameObject.SetActiveRecursively(true);
	}

	public void StopAnimation(bool hide)
	{
		isPlaying = false;

		if (hide)
			gameObject.SetActiveRecursively(false);
	}

	void Update()
	{
		if (!isPlaying || sprite == null || sprite.cells == null || sprite.cells.Count == 0)
			return;

		// With frameTime 0.1, 0.42 s in gives frame 4. With three cells, a loop shows cell 1 and a
		// one-shot stops.
		int frame = (int)((Time.timeSinceLevelLoad - startTime) / frameTime);

		if (frame >= sprite.cells.Count && !isLoop)
		{
			StopAnimation(isHideAtEnd);
			return;
		}

		sprite.SetFrame(frame % sprite.cells.Count);
	}
}
