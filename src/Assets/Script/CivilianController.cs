/*
 * A civilian that survives a hit becomes scared for three seconds and drops to idle, then goes
 * idle again once the fear ends.
 */
using UnityEngine;
using System.Collections;

public class CivilianController : UnitController 
{
	public override bool Damage(UnitController unitFrom, float power, Vector3 pos, bool isGun)
	{
		bool isDie = base.Damage(unitFrom, power, pos, isGun);
		
		if (isDie == false)
		{
			isScare = true;
			
			// Stopping before restarting makes each new hit reset the timer to a full three
			// seconds.
			StopCoroutine("WaitForFinishScare");
			StartCoroutine("WaitForFinishScare");
		
			Idle();
		}
		return isDie;
	}
	
	IEnumerator WaitForFinishScare()
	{
		yield return new WaitForSeconds(3);
		
		isScare = false;
		Idle();
	}
}
