using UnityEngine;

/// <summary>
/// Marker type handled by a GameTrigger subscriber.
/// </summary>
public class CatnapTrigger : GameTrigger
{
	// GameTrigger plugin

}
