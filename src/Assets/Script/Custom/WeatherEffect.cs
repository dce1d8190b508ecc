/*
 * Spawns a fixed pool of mesh panels as children of this object and keeps them falling as a
 * looping weather effect. Start builds each panel and places it part-way along its path so the
 * pool does not move in step. Update then moves each panel by frame time until its run time runs
 * out, and ResetEmit sends it back to a random point near startPos with a new scale and speed.
 */
using UnityEngine;

public class WeatherEffect : MonoBehaviour
{
	public Mesh panelMesh;
	public Material[] materials;

	public Vector3 downSpeed = new Vector3(0, -1.3f, 1.3f);
	public float speedRange = 1.5f;
	public Vector3 startPos = Vector3.zero;
	public Vector3 spreadSize = new Vector3(5, 0, 0);
	public float moveLength = 5f;

	public float minScale = 0.1f;
	public float maxScale = 0.3f;

	public int maxEmit = 50;

	private EmitData[] emits;

	private void Start()
	{
		emits = new EmitData[maxEmit];
		for (int i = 0; i < maxEmit; ++i)
		{
			GameObject go = new GameObject("Emit " + i.ToString());
			MeshFilter mf = go.AddComponent<MeshFilter>();
			mf.mesh = panelMesh;

			MeshRenderer mr = go.AddComponent<MeshRenderer>();
			// Materials are handed out in turn, so with 3 materials the panels get 0, 1, 2, 0, 1,
			// and so on.
			mr.material = materials[i % materials.Length];

			emits[i] = new EmitData();
			emits[i].trans = go.transform;
			emits[i].moveSpeed = downSpeed;
			emits[i].runTime = 0;

			go.transform.parent = transform;
			ResetEmit(emits[i]);
			// Advancing by a random part of the panel's own run time spreads the starting heights
			// along the path.
			MoveEmit(emits[i], Random.Range(0, emits[i].runTime));
		}
	}

	private void ResetEmit(EmitData emit)
	{
		emit.trans.localPosition = startPos + new Vector3(Random.Range(-spreadSize.x, spreadSize.x),
			Random.Range(-spreadSize.y, spreadSize.y),
			Random.Range(-spreadSize.z, spreadSize.z));

		float scale = Random.Range(minScale, maxScale);
		emit.trans.localScale = new Vector3(scale, scale, scale);

		emit.moveSpeed = downSpeed * Random.Range(1, speedRange);
		// The run time is how long the panel takes to cover moveLength at its speed. For example,
		// the default downSpeed has a length of about 1.838, so with a multiplier of 1 the run
		// time is 5 / 1.838, about 2.72 seconds.
		emit.runTime = moveLength / Vector3.Distance(Vector3.zero, emit.moveSpeed);
	}

	private void MoveEmit(EmitData emit, float delta)
	{
		Vector3 pos = emit.trans.localPosition;
		pos += emit.moveSpeed * delta;
		emit.trans.localPosition = pos;

		emit.runTime -= delta;
	}

	private void Update()
	{
		float delta = Time.deltaTime;

		foreach (EmitData emit in emits)
		{
			// A panel does not move on the frame it is reset; it starts moving on the next frame.
			if (emit.runTime < 0)
				ResetEmit(emit);
			else
				MoveEmit(emit, delta);
		}
	}

	private class EmitData
	{
		public Transform trans;

		public Vector3 moveSpeed;
		public float runTime;
	}
}
