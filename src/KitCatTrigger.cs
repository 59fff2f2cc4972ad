using UnityEngine;

public class KitCatTrigger : GameTrigger
{
	// GameTrigger plugin

}
