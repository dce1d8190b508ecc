using UnityEngine;
using System.Collections.Generic;

// Helpers over a transform's whole subtree.
public static class ExtUtil
{
	// The first transform named so below trans (trans itself included), at any depth.
	public static Transform FindChildAll(this Transform trans, string name)
	{
		if (trans.name == name)
			return trans;

		foreach (Transform child in trans)
		{
			Transform found = FindChildAll(child, name);

			if (found != null)
				return found;
		}

		return null;
	}

	// Every transform named so below trans, added to list.
	public static void FindChildsAll(Transform trans, string name, ref List<Transform> list)
	{
		if (trans.name == name)
			list.Add(trans);

		foreach (Transform child in trans)
			FindChildsAll(child, name, ref list);
	}

	public static void SetLayerChildAll(Transform trans, int layer)
	{
		trans.gameObject.layer = layer;

		foreach (Transform child in trans)
			SetLayerChildAll(child, layer);
	}
}
