using UnityEngine;

public class MaterialSmoothnessReset : MonoBehaviour
{
}
