/*
 * A GameTrigger subclass that carries only a town id.
 */
using UnityEngine;

public class TownTrigger : GameTrigger
{
    // GameTrigger plugin
    public string townId;
}
