using UnityEngine;

/// <summary>  
/// Represents the ad position
/// </summary>
public enum AdPosition {
	/// <summary>
	/// Top row first, then bottom row, each ordered left to right.
	/// </summary>
	topLeft,
	topCenter,
	topRight,
	bottomLeft,
	bottomCenter,
	bottomRight
}
