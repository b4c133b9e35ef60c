using UnityEngine;

public class ExportTargetSettings : MonoBehaviour
{
}
