using System.Collections.Generic;
using Prime31.TouchKit;

/// <summary>
/// A receiver of the touches that the InputHandler sorts by phase each frame.
/// </summary>
public interface ITouchLayer
{
    bool handlesCancelledTouchMove { get; }
    bool OnTouchesBegan(List<TKTouch> touches);
    bool OnTouchesMoved(List<TKTouch> touches);
    void OnTouchesEnded(List<TKTouch> touches);
    void Update();
    void LateUpdate();
    void OnReset();
}
