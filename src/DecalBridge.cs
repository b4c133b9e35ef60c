/*
 * Holds a reference to the paint engine and nothing else.
 */
using UnityEngine;

public class DecalBridge : MonoBehaviour
{
    public PaintEngine paintEngine;
}
