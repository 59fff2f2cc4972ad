/*
 * A chest trigger that also holds respawn, pool and level settings. Its Awake chooses the chest's
 * look from type: Regular and Gold set the first child sprite and enable the second. Invisible
 * disables both.
 */
using UnityEngine;

public class ChestTrigger : GameTrigger
{
	// GameTrigger plugin
	public int respawnTime;
	public string chestPoolId;

	[Range(1, 99)]
	public int level = 1;

	public bool randomizeLevel;

	[Range(1, 100)]
	public int minLevel = 1;
	[Range(1, 100)]
	public int maxLevel = 10;

	public ChestType type;

    protected override void Awake()
    {
        base.Awake();

        // Needs at least two child SpriteRenderers in hierarchy order, since indexes 0 and 1 are
        // used directly.
        SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();

        // Any other type value leaves the sprites as they are in the prefab.
        switch (type)
        {
            case ChestType.Regular:
                spriteRenderers[0].sprite = SpriteLoader.Get("Sprites/foreground", "chest_regular");
                spriteRenderers[1].enabled = true;
                break;
            case ChestType.Gold:
                spriteRenderers[0].sprite = SpriteLoader.Get("Sprites/foreground", "chest_gold");
                spriteRenderers[1].enabled = true;
                break;
            case ChestType.Invisible:
                
                spriteRenderers[0].enabled = false;
                spriteRenderers[1].enabled = false;
                break;
        }

    }
}
