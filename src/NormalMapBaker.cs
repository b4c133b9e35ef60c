/*
 * A component whose only field refers to an AOSeamDilator.
 */
using UnityEngine;

public class NormalMapBaker : MonoBehaviour
{
    public AOSeamDilator seamDilator;
}
