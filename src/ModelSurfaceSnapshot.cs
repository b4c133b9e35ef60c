/*
 * A MonoBehaviour with no members of its own; the reload controller receives it in Initialize.
 */
using UnityEngine;

public class ModelSurfaceSnapshot : MonoBehaviour
{
}
