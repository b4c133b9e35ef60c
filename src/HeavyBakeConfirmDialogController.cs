/*
 * Initialize takes the UI document; the method body is empty.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class HeavyBakeConfirmDialogController : MonoBehaviour
{
    public void Initialize(UIDocument doc) { }
}
