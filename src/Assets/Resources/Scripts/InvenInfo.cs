/*
 * Serializable record of a code with its level and quantity.
 */
using System;
using UnityEngine;

[Serializable]
public class InvenInfo {
	public int code;
	public int level;
	public int quantity;
}
