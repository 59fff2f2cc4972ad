/*
 * Pushes the Cutscene_LeaveFoundersIsle scene whenever a questline-complete quest event arrives;
 * AddTo ends the subscription along with this object.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class Tutorial : MonoBehaviour 
{
	void Start ()
	{
		Game.gameStream.EventsOfType<QuestEvent>().Where(e => {
			return e.type == QuestEvent.EventType.QUESTLINE_COMPLETE;
		})
		.Subscribe(e => {
			Game.instance.sceneManager.PushScene("Cutscene_LeaveFoundersIsle");
		}).AddTo(this);
	}
}
