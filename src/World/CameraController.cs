using UnityEngine;

/// <summary>
/// The world camera: turns screen touches into world points and clicked enemies for the
/// MoveTouchLayer it registers.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraController : MonoBehaviour
{
    [SerializeField]
    Player player;

    Camera cachedCamera;

    void Awake()
    {
        cachedCamera = GetComponent<Camera>();
    }

    void Start()
    {
        Game.instance.input.AddTouchLayer(new MoveTouchLayer(this, player));
    }

    public Enemy GetClickedEnemy(Vector2 screenPoint)
    {
        var hit = Physics2D.OverlapPoint(ScreenToWorldPoint(screenPoint), 1 << LayerMask.NameToLayer("Enemy"));
        return hit ? hit.GetComponent<Enemy>() : null;
    }

    public Vector3 ScreenToWorldPoint(Vector2 screenPoint)
    {
        Vector3 point = cachedCamera.ScreenToWorldPoint(screenPoint);
        point.z = 0f;
        return point;
    }
}
