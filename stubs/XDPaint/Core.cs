// Stands in for the XDPaint asset (XDPaint.Core enums and XDPaint.Utils.Singleton).
using UnityEngine;

namespace XDPaint.Core
{
    public enum PaintTool { Brush, Erase, Eyedropper }

    public enum BlendingMode { Normal }
}

namespace XDPaint.Utils
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance { get; private set; }

        protected virtual void Awake()
        {
            Instance = this as T;
        }
    }
}
