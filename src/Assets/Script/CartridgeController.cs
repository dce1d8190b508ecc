/*
 * Animates one ejected shell casing. Emit places it at a fixed local offset with a randomized
 * launch velocity, and Update moves it under gravity for one second before hiding it again.
 */
using UnityEngine;

public class CartridgeController : MonoBehaviour 
{
	/// <summary>
	/// The pool reads this flag to find a free casing; it is true from Emit until the flight ends.
	/// </summary>
	public bool isFlying;
	
	Transform trans;
	
	float flightTime;
	
	Vector3 dir;
	
	public void Emit()
	{
		trans = transform;
		
		trans.localPosition = new Vector3(0.0f, 0.1f, -0.2f);
		trans.localRotation = Quaternion.identity;
		
		flightTime = 1.0f;
		
		dir = new Vector3(1.5f, 2.5f, 0.0f);
		
		dir.x += Random.Range(-0.5F, 0.5F);
		dir.y += Random.Range(-0.2F, 0.2F);
		dir.z += Random.Range(-0.2F, 0.2F);
		
		isFlying = true;
		
		gameObject.SetActiveRecursively(true);
	}
	
	void Update()
	{
		if (isFlying == true)
		{
			float delta = Time.deltaTime;
			
			flightTime -= delta;
			
			if (flightTime < 0.0f)
			{
				isFlying = false;
				
				gameObject.SetActiveRecursively(false);
			}
			else
			{
				// Gravity is integrated step by step, so after the full second the upward 2.5 has
				// become about -7.3.
				dir += new Vector3(0, -9.8f * delta, 0);
				
				trans.localPosition += dir * delta;
			}
		}
	}
}
