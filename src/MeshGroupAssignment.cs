/*
 * A MonoBehaviour with no members of its own, referenced as the assignment by the mesh-group
 * highlight and picker.
 */
using UnityEngine;

public class MeshGroupAssignment : MonoBehaviour
{
}
