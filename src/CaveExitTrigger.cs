using UnityEngine;

/// <summary>
/// Marker type handled by a GameTrigger subscriber.
/// </summary>
public class CaveExitTrigger : GameTrigger
{
	// GameTrigger plugin

}
