/*
 * Shows frame time and frame rate in a TextMeshPro label, averaged over windows of updateInterval
 * real seconds.
 */
using System.Text;
using UnityEngine;
using TMPro;

public class FPSText : MonoBehaviour {
    public float updateInterval = 0.5f;
    TextMeshProUGUI tmp;
    StringBuilder sb;
    string format;

    double lastInterval;
    int frames = 0;
    float fps;

    void Awake() {
        tmp = GetComponent<TextMeshProUGUI>();
        sb = new StringBuilder(64);
        format = "{0:0.0} ms ({1:0.} fps)";
    }

    void Start() {
        lastInterval = Time.realtimeSinceStartup;
        frames = 0;
    }

    void Update() {
        ++frames;
        float timeNow = Time.realtimeSinceStartup;
        if (timeNow > lastInterval + updateInterval) {
            // For example, 30 frames in 0.5 s give 60 fps, which is 16.7 ms per frame.
            fps = (float)(frames / (timeNow - lastInterval));
            frames = 0;
            lastInterval = timeNow;

            // The builder is cleared and reused, so no new one is allocated on each refresh.
            sb.Length = 0;
            sb.AppendFormat(format, 1000.0f / fps, fps);
            tmp.SetText(sb);
        }
    }
}
