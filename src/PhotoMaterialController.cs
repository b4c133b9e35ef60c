/*
 * Holds scene references for photo material work, plus a photo tile count that SetPhotoTiles keeps
 * at 1 or more.
 */
using UnityEngine;

namespace MechaPaint.PBR
{
    public class PhotoMaterialController : MonoBehaviour
    {
        public PhotoDepthModel depthModel;
        public PaintEngine paintEngine;
        public LayerManager layerManager;
        public StatusBarController statusBar;
        public SubmeshSelectionController submeshSelection;
        public int photoTiles = 1;

        /// <summary>
        /// Any value below 1 is raised to 1, so 0 and -3 both store 1.
        /// </summary>
        public void SetPhotoTiles(int tiles) { photoTiles = Mathf.Max(1, tiles); }
    }
}
