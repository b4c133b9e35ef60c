/*
 * Holds a reference to the orbit camera.
 */
using UnityEngine;

public class PhotoMeshCameraHold : MonoBehaviour
{
    public OrbitCamera orbitCamera;
}
