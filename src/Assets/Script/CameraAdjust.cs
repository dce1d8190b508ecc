/*
 * Keeps a third-person camera out of walls. Each frame it casts a ray backward from a center
 * point, then slides the camera from its default offset toward a near offset as the nearest hit
 * gets closer.
 */
using UnityEngine;

public class CameraAdjust : MonoBehaviour 
{
	const float wallLen = 3.1f;
	
	Vector3 posDefault = new Vector3(0.6f, 1.0f, -2.0f);
	Vector3 posNear = new Vector3(0.35f, 0.4f, 0.1f);
	
	public Transform transCamera;
	public Transform transCenter;
	
	Transform transThis;
	
	Vector3 moveDir;
	
	bool isTrigger = false;
	
	void Awake()
	{
		transThis = transform;
		
		transCenter.localPosition = posNear;
		
		// This is the unit vector from posDefault toward posNear, the direction the camera slides
		// when something blocks it.
		moveDir = (posNear - posDefault).normalized;
	}
	
	void Update()
	{		
		Vector3 rayStart = transCenter.position;
		Vector3 rayDir = -transCenter.forward;
		
		RaycastHit[] hits = Physics.RaycastAll(rayStart, rayDir, wallLen);
		
		float distance = float.MaxValue;
		
		foreach(RaycastHit hit in hits)
		{
			// Colliders under the same root are skipped, so the character's own body never counts
			// as a wall.
			if (hit.collider.transform.root != transThis.root)
			{
				if (hit.distance < distance)
				{
					distance = hit.distance;
				}
			}
		}
		
		// With no hit, distance stays MaxValue, is clamped to wallLen, and the camera sits at
		// posDefault. A hit at 1.1 shifts the camera 2.0 units along moveDir.
		if (distance != wallLen)
		{
			if (distance > wallLen)
			{
				distance = wallLen;
			}
				
			// 다 나갈수는 없다.
			transCamera.localPosition = posDefault + (moveDir * (wallLen - distance));
		}
	}
}
