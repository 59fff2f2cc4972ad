/*
 * Loads the message database on the first Awake. In Start, each trigger looks up its own entry by
 * messageTriggerId into data and logs an error if the entry is absent.
 */
using UnityEngine;
using System.Collections.Generic;

public class MessageTrigger : GameTrigger
{
    public MetaType metaType;

	public string messageTriggerId;
	
	public StaticMessageData data;
     
	/// <summary>
	/// Static, so every MessageTrigger shares one loaded copy.
	/// </summary>
	public static Dictionary<string, StaticMessageData> database;
	
	protected override void Awake()
	{
		base.Awake();
		
		if (database == null)
			database = XMLUtils.LoadDatabase<StaticMessageData>("Database/Messages");
	}

	protected virtual void Start()
	{
		if (!database.TryGetValue(messageTriggerId, out data))
			Debug.LogErrorFormat("MessageTrigger - no data found for messageTriggerId {0}", messageTriggerId);
	}
}
