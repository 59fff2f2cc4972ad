using UnityEngine;

/// <summary>
/// Marker data read by a GameTrigger subscriber.
/// </summary>
public class CaveTrigger : GameTrigger 
{
	// GameTrigger plugin

	public string caveId;
}
