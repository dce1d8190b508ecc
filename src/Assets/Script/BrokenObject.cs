using UnityEngine;
using System.Collections;

// A breakable stage object (drum, car, humvee, bonus box) that BrokenObjectManager sets up: takes shots until its health runs out, then blows up and, for a bonus box, drops a bonus item.
public class BrokenObject : MonoBehaviour
{
	public BrokenObjectManager.ObjectType objectType;

	public float health = 100.0f;

	[HideInInspector]
	public EffectManager effectManager;

	[HideInInspector]
	public ExtSoundManager soundManager;

	public bool Damage(float power, Vector3 pos, Vector3 fromPos)
	{
		if (health <= 0.0f)
			return false;

		health -= power;
		if (health > 0.0f)
			return false;

		health = 0.0f;

		if (effectManager != null)
			effectManager.Play(EffectManager.EffectType.objectBroken, pos);

		Vector3 explorPos = transform.position;
		float distance = Vector3.Distance(fromPos, explorPos);
		if (distance > 1.0f)
			explorPos = (explorPos - fromPos).normalized * 1.0f + fromPos;

		if (soundManager != null)
			soundManager.Play(ExtSoundManager.Effect3D.efs_explore_car, explorPos);

		if (rigidbody != null)
			rigidbody.AddForceAtPosition(new Vector3(0, 2000, 0), transform.position + new Vector3(0, -1, 0));

		if (objectType == BrokenObjectManager.ObjectType.bonus)
			BonusItem.GenerateRandom(new Vector3(transform.position.x, 0, transform.position.z));

		StartCoroutine("WaitForDisapear");

		return true;
	}

	IEnumerator WaitForDisapear()
	{
		yield return new WaitForSeconds(1.5f);

		gameObject.SetActiveRecursively(false);
	}
}
