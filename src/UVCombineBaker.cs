/*
 * Holds the app manager reference and declares nothing else.
 */
using UnityEngine;

public class UVCombineBaker : MonoBehaviour
{
    public AppManager appManager;
}
