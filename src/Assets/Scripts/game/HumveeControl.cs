/*
 * Moves a vehicle in a straight line toward a target and turns it to face that way; it knocks back
 * and kills enemies it collides with. MoveTo must run first, since it caches the transform and
 * sets the heading and remaining distance that Update uses. Update turns and advances the vehicle
 * each frame until that distance is used up, while WheelTilt adds random bumps.
 */
using UnityEngine;
using System.Collections;

public class HumveeControl : MonoBehaviour {
	public float moveSpeed = 0;
	public bool isMoving = false;
	public bool isFastRotate = false;
	public StageHumvee stageHumvee;

	Transform thisTran;
	Vector3 targetPos;
	Vector3 dirSpeed;
	Quaternion dir;
	/// <summary>
	/// Distance left to travel; Update reduces it by speed times frame time, not by the real
	/// distance covered.
	/// </summary>
	float targetLen;

	public void MoveTo(Vector3 dest, float speed)
	{
		thisTran = transform;
		targetPos = dest;
		moveSpeed = speed;
		// This normalized velocity is stored, but Update moves along the current forward vector
		// instead.
		dirSpeed = (dest - thisTran.position).normalized;
		dirSpeed *= speed;
		isMoving = true;
		rigidbody.mass = 1000;
		// Height and rotation stay locked while driving so physics pushes cannot lift or spin the
		// vehicle.
		rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation; 
		
		dir = Quaternion.LookRotation(dest - thisTran.position);
		targetLen = Vector3.Distance(dest, thisTran.position);
		
		StartCoroutine("WheelTilt");
	}
	
	public void Stop()
	{
		isMoving = false;
		// Freezing every axis holds the vehicle in place against collisions.
		rigidbody.constraints = RigidbodyConstraints.FreezeAll;
	}
	
	void Update()
	{
		if (isMoving) {
			if (isFastRotate) {
				// Fast mode turns four times quicker than the normal rate of 0.5.
				thisTran.rotation = Quaternion.Slerp(thisTran.rotation, dir, Time.deltaTime*2);
			} else {
				thisTran.rotation = Quaternion.Slerp(thisTran.rotation, dir, Time.deltaTime*0.5f);
			}
			Vector3 speed = thisTran.forward * Time.deltaTime * moveSpeed;
			targetLen -= moveSpeed * Time.deltaTime;
			thisTran.position += speed;
			
			if (targetLen <= 0) {
				isMoving = false;
				StopCoroutine("WheelTilt");
			}
		}
	}
	
	IEnumerator WheelTilt() {
		while (true) {
			// Every 0.3 seconds this adds an upward push plus a random sideways push of up to 50
			// to mimic a bumpy ride.
			rigidbody.AddForce(new Vector3(0, 20, Random.Range(-50f,50f)));
			yield return new WaitForSeconds(0.3f);
		}
	}
	
	void OnCollisionEnter(Collision other) 
	{
		Rigidbody thatRigidbody = other.transform.root.rigidbody;
		if (thatRigidbody != null) {
			// Pushes the struck body's root away from the vehicle's centre with a force of 2000.
			Vector3 dir = thatRigidbody.transform.position - transform.position;
			dir = dir.normalized;

			thatRigidbody.AddForceAtPosition(dir * 2000, other.transform.position);
			
			EnemyController enemyCtrl = thatRigidbody.GetComponent<EnemyController>();
			if (enemyCtrl != null) {
				enemyCtrl.Die();
				enemyCtrl.effectManager.Play(EffectManager.EffectType.bloodBurst, other.transform.position);
				Vector3 floorPos = other.transform.position;
				// The floor blood is placed 5 units further along the push direction, at height 0.
				floorPos += dir * 5;
				floorPos.y = 0;
				enemyCtrl.effectManager.Play(EffectManager.EffectType.bloodFloor, floorPos);
				enemyCtrl.soundManager.Play(ExtSoundManager.Effect2D.efs_humvee_crash, Vector3.zero);

				if (stageHumvee != null) {
					// Camera shake strength is the enemy's attack value, cast to int.
					stageHumvee.ShakeCamera((int)enemyCtrl.attack);
				}
			}
		}
	}
}
