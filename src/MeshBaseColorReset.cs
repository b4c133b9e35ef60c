using UnityEngine;

public class MeshBaseColorReset : MonoBehaviour
{
}
