/*
 * Holds references to a text stamp generator, font library, stamp manager and paint engine.
 */
using UnityEngine;

public class TextDecalManager : MonoBehaviour
{
    public TextStampGenerator generator;
    public RuntimeFontLibrary fontLibrary;
    public StampManager stampManager;
    public PaintEngine paintEngine;
}
