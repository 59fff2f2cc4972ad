/*
 * Update publishes a BACK action on Escape, then sorts Unity's touches into began, moved and ended
 * lists, keeping one TKTouch per finger id in liveTouches. It hands each non-empty list to every
 * layer in registration order before calling that layer's Update. OnDisable clears the live
 * touches and resets the layers.
 */
using System.Collections.Generic;
using UnityEngine;
using Prime31.TouchKit;

/// <summary>
/// The game's input: controller glyphs, the device back key, and the touches handed to the touch
/// layers sorted by phase. A finger keeps one TKTouch from its press to its release.
/// </summary>
public class InputHandler : MonoBehaviour
{
    public enum Button
    {
        A,
        B,
        X,
        Y,
        LeftShoulder,
        RightShoulder,
        Start
    }

    [SerializeField] private Sprite[] glyphs;

    private List<ITouchLayer> touchLayers = new List<ITouchLayer>();
    private Dictionary<int, TKTouch> liveTouches = new Dictionary<int, TKTouch>();
    private List<TKTouch> began = new List<TKTouch>();
    private List<TKTouch> moved = new List<TKTouch>();
    private List<TKTouch> ended = new List<TKTouch>();

    public Sprite GetGlyph(int button)
    {
        return glyphs != null && button >= 0 && button < glyphs.Length ? glyphs[button] : null;
    }

    public void AddTouchLayer(ITouchLayer layer)
    {
        touchLayers.Add(layer);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Game.gameStream.Publish(new AndroidAction { type = AndroidAction.ActionType.BACK });
        }

        // The same lists are refilled each frame, so a layer must not keep them past its call.
        began.Clear();
        moved.Clear();
        ended.Clear();
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch t = Input.GetTouch(i);
            TKTouch tk;
            // A Began phase always makes a new TKTouch, and so does a finger with no entry, such
            // as one pressed while the handler was disabled.
            if (t.phase == TouchPhase.Began || !liveTouches.TryGetValue(t.fingerId, out tk))
            {
                tk = liveTouches[t.fingerId] = new TKTouch(t);
            }
            tk.position = t.position;

            switch (t.phase)
            {
                case TouchPhase.Began: began.Add(tk); break;
                case TouchPhase.Moved:
                case TouchPhase.Stationary: moved.Add(tk); break;
                // Ended and Canceled touches come here; the entry is dropped after listing, so the
                // next press with that finger id starts fresh.
                default: ended.Add(tk); liveTouches.Remove(t.fingerId); break;
            }
        }

        // Iterating a copy lets a layer register another during these calls; the new layer is
        // served from the next frame.
        foreach (var layer in touchLayers.ToArray())
        {
            if (began.Count > 0) layer.OnTouchesBegan(began);
            if (moved.Count > 0) layer.OnTouchesMoved(moved);
            if (ended.Count > 0) layer.OnTouchesEnded(ended);
            layer.Update();
        }
    }

    private void LateUpdate()
    {
        foreach (var layer in touchLayers.ToArray())
        {
            layer.LateUpdate();
        }
    }

    private void OnDisable()
    {
        liveTouches.Clear();
        foreach (var layer in touchLayers)
        {
            layer.OnReset();
        }
    }
}
