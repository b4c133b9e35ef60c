/*
 * A MonoBehaviour whose Initialize takes a UI document and a DecalManager.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SeamFixSettingsPanel : MonoBehaviour
{
    public void Initialize(UIDocument doc, DecalManager decalManager) { }
}
