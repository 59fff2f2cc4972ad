/*
 * Declares only serialized references and state for a panel that sets cloud and local saves side
 * by side: the Title script, an info panel, a camera and a PlayerEquip for each side, each side's
 * SaveObject, and retry flags, with retry starting true.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UniRx;
using DG.Tweening;
using TMPro;

public class TitleCloudPanel : UIPanel 
{
	[SerializeField] private Title titleScript;
    [SerializeField] private CloudInfoPanel cloudInfo;
    [SerializeField] private CloudInfoPanel localInfo;
    [SerializeField] private Camera cloudRTCamera;
    [SerializeField] private Camera localRTCamera;
    private SaveObject cloudSaveObject;
    private SaveObject localSaveObject;
    private bool isRetrying;
    private bool retry = true;


    [SerializeField] private PlayerEquip cloudPlayerEquip;
    [SerializeField] private PlayerEquip localPlayerEquip;
}
