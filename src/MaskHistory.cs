using UnityEngine;

public class MaskHistory : MonoBehaviour
{
    public PaintMask paintMask;
}
