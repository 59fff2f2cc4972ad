/*
 * A GameTrigger subclass that carries a skill id and an altar reference.
 */
using UnityEngine;

public class ArcaneAltarTrigger : GameTrigger
{
	// GameTrigger plugin

	public string skillId;
	public ArcaneAltar altar;
}
