using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the in-game panels; the open ones make up the stack.
/// </summary>
public class PanelSystem : MonoBehaviour
{
    public int StackCount
    {
        get { return GetComponentsInChildren<UIPanel>().Count(p => p.gameObject.activeInHierarchy); }
    }
}
