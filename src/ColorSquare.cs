/*
 * Turns pointer drags on a saturation-value square and a hue stripe into values from 0 to 1. While
 * a drag lasts, each pick moves its knob and raises its callback. SetHue and the Move methods only
 * update visuals and raise no callbacks, so a caller can sync the picker from outside without
 * feedback. Bind must come first; until then the public methods skip their work.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;

public class ColorSquare : MonoBehaviour
{
    /// <summary>
    /// Saturation and value each range from 0 to 1, and hue ranges from 0 at the top of the stripe
    /// to 1 at the bottom.
    /// </summary>
    public Action<float, float> onSatValChanged;
    public Action<float> onHueChanged;

    VisualElement square, squareKnob, hueStripe, hueKnob;
    /// <summary>
    /// Moves are ignored unless a press on the same element started a drag.
    /// </summary>
    bool draggingSquare, draggingHue;

    public void Bind(VisualElement square, VisualElement squareKnob, VisualElement hueStripe, VisualElement hueKnob)
    {
        this.square = square;
        this.squareKnob = squareKnob;
        this.hueStripe = hueStripe;
        this.hueKnob = hueKnob;
        // The pointer is captured while dragging, so the pick follows it outside the element.
        square.RegisterCallback<PointerDownEvent>(e => { draggingSquare = true; square.CapturePointer(e.pointerId); PickSquare(e.localPosition); });
        square.RegisterCallback<PointerMoveEvent>(e => { if (draggingSquare) PickSquare(e.localPosition); });
        square.RegisterCallback<PointerUpEvent>(e => { draggingSquare = false; square.ReleasePointer(e.pointerId); });
        hueStripe.RegisterCallback<PointerDownEvent>(e => { draggingHue = true; hueStripe.CapturePointer(e.pointerId); PickHue(e.localPosition); });
        hueStripe.RegisterCallback<PointerMoveEvent>(e => { if (draggingHue) PickHue(e.localPosition); });
        hueStripe.RegisterCallback<PointerUpEvent>(e => { draggingHue = false; hueStripe.ReleasePointer(e.pointerId); });
    }

    /// <summary>
    /// Example: on a 200×100 square, a pick at (50, 25) gives saturation 0.25 and value 0.75.
    /// Points outside the square clamp to the edges. Nothing happens before the square has been
    /// laid out with a size.
    /// </summary>
    void PickSquare(Vector3 p)
    {
        float w = square.layout.width, h = square.layout.height;
        if (w <= 0f || h <= 0f) return;
        float sat = Mathf.Clamp01(p.x / w), val = 1f - Mathf.Clamp01(p.y / h);
        MoveSquareKnob(sat, val);
        if (onSatValChanged != null) onSatValChanged(sat, val);
    }

    /// <summary>
    /// Example: on a stripe 180 high, y = 45 gives hue 0.25; positions above or below clamp to 0 or
    /// 1.
    /// </summary>
    void PickHue(Vector3 p)
    {
        float h = hueStripe.layout.height;
        if (h <= 0f) return;
        float hue = Mathf.Clamp01(p.y / h);
        MoveHueMarker(hue);
        if (onHueChanged != null) onHueChanged(hue);
    }

    /// <summary>
    /// Tints the square with the pure colour for this hue. The hue knob is moved separately by
    /// MoveHueMarker.
    /// </summary>
    public void SetHue(float hue)
    {
        if (square != null) square.style.backgroundColor = Color.HSVToRGB(hue, 1f, 1f);
    }

    /// <summary>
    /// The inverse of PickSquare: value 0.75 puts the knob 25% from the top.
    /// </summary>
    public void MoveSquareKnob(float sat, float val)
    {
        if (squareKnob == null) return;
        squareKnob.style.left = Length.Percent(sat * 100f);
        squareKnob.style.top = Length.Percent((1f - val) * 100f);
    }

    public void MoveHueMarker(float hue)
    {
        if (hueKnob != null) hueKnob.style.top = Length.Percent(hue * 100f);
    }
}
