using UnityEngine;

namespace MechaPaint.PBR
{
    public class MaterialSetLoader : MonoBehaviour
    {
    }
}
