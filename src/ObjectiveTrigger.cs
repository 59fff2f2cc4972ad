/*
 * Puts this trigger on the ObjectiveTrigger layer and publishes quest enter and exit events
 * carrying its triggerId.
 */
using UnityEngine;

public class ObjectiveTrigger : GameTrigger
{
  protected override void Awake() 
  {
    // base.Awake runs first, so this layer assignment overrides whatever layer it sets.
    base.Awake();
    
    gameObject.layer = LayerMask.NameToLayer("ObjectiveTrigger");
  }

  public override void OnEnter() 
  {
		Game.gameStream.Publish(new QuestEvent
		{
			type = QuestEvent.EventType.OBJECTIVE_TRIGGER_ENTER,
      		triggerId = triggerId
		});
	}

	public override void OnExit() 
	{
		Game.gameStream.Publish(new QuestEvent
		{
			type = QuestEvent.EventType.OBJECTIVE_TRIGGER_EXIT,
      		triggerId = triggerId
		});
  	}
}
