/*
 * Keeps a fixed pool of 20 shell casings parented to one transform. Init fills the pool, and each
 * Emit launches the first casing not already in flight.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectCartridge 
{
	Transform startTransform; 
	
	List<CartridgeController> cartridges = new List<CartridgeController>();
	
	public void Init(Transform startTransform, GameObject cartridge)
	{
		this.startTransform = startTransform;
		
		for (int i = 0; i < 20; ++i)
		{
			GameObject obj = Object.Instantiate(cartridge) as GameObject;
			
			CartridgeController controller = 
				obj.AddComponent<CartridgeController>();

			obj.transform.parent = startTransform;
			
			cartridges.Add(controller);
		}
	}
	
	public void Emit()
	{
		foreach(CartridgeController cc in cartridges)
		{
			// If all 20 casings are still flying, Emit launches nothing; the pool never grows.
			if (cc.isFlying == false)
			{
				cc.Emit();
				break;
			}
		}
	}
}
