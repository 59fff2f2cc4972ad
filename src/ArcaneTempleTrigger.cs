/*
 * A GameTrigger subclass that carries only a skill id string.
 */
using UnityEngine;

public class ArcaneTempleTrigger : GameTrigger
{
	// GameTrigger plugin
	public string skillId;
}
