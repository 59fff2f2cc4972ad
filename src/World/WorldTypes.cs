using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The altar an ArcaneAltarTrigger points at (scene object).
/// </summary>
public class ArcaneAltar : MonoBehaviour
{
}

public enum ChestType
{
    Regular,
    Gold,
    Invisible
}

public enum MetaType
{
    None,
    Sign,
    Monument,
    Lore
}

/// <summary>
/// Order matches GBSocialManager's achIds and achMax.
/// </summary>
public enum AchievementId
{
    Level99,
    ClearAllDungeons,
    CompleteAllMQ,
    CompleteAllSQ,
    ObtainedAllSkills,
    ObtainedAllEquipments
}

/// <summary>
/// One entry of Database/Messages: &lt;Message id="..."&gt;text&lt;/Message&gt;.
/// </summary>
[XmlRoot("Message")]
public class StaticMessageData
{
    [XmlAttribute]
    public string id;
    [XmlText]
    public string message;
}
