// Stand-in for Prime31 TouchKit: a touch record made from an engine touch.
using UnityEngine;

namespace Prime31.TouchKit
{
    public class TKTouch
    {
        public Vector2 position;
        public int fingerId;
        public TouchPhase phase;

        public TKTouch(Touch touch) { fingerId = touch.fingerId; position = touch.position; phase = touch.phase; }
    }
}
