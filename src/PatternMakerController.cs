using UnityEngine;
using UnityEngine.UIElements;

namespace MechaPaint.PatternMaker
{
    /// <summary>
    /// Scene references wired in the inspector; OpenWindow reads none of them.
    /// </summary>
    public class PatternMakerController : MonoBehaviour
    {
        public PatternMakerManager manager;
        public UIDocument uiDocument;
        public ReferenceImageController referenceController;
        public StampManager stampManager;
        public TextureLibraryManager textureLibrary;
        public TexturesPanel texturesPanel;
        public LayerManager layerManager;
        public TextureExporter textureExporter;
        public PaintEngine paintEngine;
        public bool isOpen;

        /// <summary>
        /// Only sets the flag.
        /// </summary>
        public void OpenWindow() { isOpen = true; }
    }
}
