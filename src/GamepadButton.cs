/*
 * Shows a button glyph image, which is hidden at Start. UpdateGlyph picks the sprite. A
 * per-platform override applies when the running platform matches an entry in platforms. Otherwise
 * a fallback glyph and its visibility depend on whether a controller is present. All glyphs come
 * from Game.instance.input by button number.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamepadButton : MonoBehaviour {
    [SerializeField] private InputHandler.Button buttonId;
    [SerializeField] private bool overrideIfNoController;
    [SerializeField] private InputHandler.Button overrideButtonId;
    [SerializeField] private bool hideIfNoController;
    [SerializeField] private bool hideIfInCombat;

    /// <summary>
    /// platforms and buttonIds are parallel arrays: entry i of platforms selects entry i of
    /// buttonIds.
    /// </summary>
    [Header("Platform Overrides")]
    [SerializeField] private PlatformType[] platforms;
    [SerializeField] private InputHandler.Button[] buttonIds;

    Image icon;

    void Awake() {
        icon = GetComponent<Image>();
    }

    void Start() {
        icon.gameObject.SetActive(false);
    }

    private void UpdateGlyph(bool hasController) {
        // The first matching entry wins and returns at once, which leaves icon.enabled and the
        // native size as they were.
        if (platforms != null && buttonIds != null) {
            for (int i = 0; i < platforms.Length; i++) {
                switch (platforms[i]) {
                    case PlatformType.Switch:
                        if (Application.platform == RuntimePlatform.Switch) {
                            icon.sprite = Game.instance.input.GetGlyph((int)buttonIds[i]);
                            return;
                        }
                        break;

                    case PlatformType.PS4:
                        if (Application.platform == RuntimePlatform.PS4) {
                            icon.sprite = Game.instance.input.GetGlyph((int)buttonIds[i]);
                            return;
                        }
                        break;

                    case PlatformType.PC:
                        // The PC entry covers the macOS, Windows and Linux players plus the macOS
                        // and Windows editors.
                        if (Application.platform == RuntimePlatform.OSXPlayer || 
                            Application.platform == RuntimePlatform.WindowsPlayer || 
                            Application.platform == RuntimePlatform.LinuxPlayer ||
                            Application.platform == RuntimePlatform.OSXEditor ||
                            Application.platform == RuntimePlatform.WindowsEditor) {
                            icon.sprite = Game.instance.input.GetGlyph((int)buttonIds[i]);
                            return;
                        }
                        break;
                }
            }
        }

        // The icon shows whenever a controller is present, and without one only when
        // hideIfNoController is off.
        icon.enabled = hasController || (!hasController && !hideIfNoController);

        // Native size is taken from the new glyph once it is set.
        if (!hasController && overrideIfNoController) {
            // Without a controller, overrideButtonId replaces buttonId when overrideIfNoController
            // is set.
            icon.sprite = Game.instance.input.GetGlyph((int)overrideButtonId);
            icon.SetNativeSize();
            return;
        }

        icon.sprite = Game.instance.input.GetGlyph((int)buttonId);
        icon.SetNativeSize();
    }
}
