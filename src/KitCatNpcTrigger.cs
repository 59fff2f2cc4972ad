using UnityEngine;

public class KitCatNpcTrigger : GameTrigger
{
	// GameTrigger plugin

}
