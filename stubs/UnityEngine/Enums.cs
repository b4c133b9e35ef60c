// Stand-in for the Unity engine (UnityEngine): KeyCode, FontStyle, TextAnchor; UnityEngine.EventSystems.EventSystem; UnityEngine.UI namespace.
namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1 }
    public enum TextAnchor { UpperLeft = 0, MiddleCenter = 4 }

    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27,
        Period = 46,
        KeypadEnter = 271
    }
}

namespace UnityEngine.EventSystems
{
    // uGUI event system: none is created by the program, so current stays null unless one is added.
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        void OnEnable() { if (current == null) current = this; }
        void OnDisable() { if (current == this) current = null; }
        public bool IsPointerOverGameObject() { return false; }
    }
}

namespace UnityEngine.UI
{
    // Only `using UnityEngine.UI;` appears in the program; uGUI itself is not stood in.
}
