/*
 * Builds a dropdown control from a button that shows the selected text and a caret, with a popup
 * list of buttons added to a host element in the panel when the field is clicked. The selection is
 * an index into a private copy of the choice list, with -1 meaning none, and RefreshField shows
 * the item or the placeholder. Picking an item closes the popup and updates the index, and it
 * raises onIndexChanged only when the index differs; SetIndex and SetChoices change it without
 * raising the event. While the popup is open, a trickle-down pointer handler on the panel root
 * closes it on any press outside it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

public class DarkDropdown : VisualElement
{
    public Button field;
    public Label valueLabel;
    public VisualElement caret;
    public UIThemeController theme;
    public event Action<int> onIndexChanged;

    public string placeholder = "";

    private List<string> items = new List<string>();
    /// <summary>
    /// -1 means no selection; GetValue then returns an empty string and the field shows the
    /// placeholder.
    /// </summary>
    private int currentIndex = -1;
    private VisualElement popup;
    /// <summary>
    /// Time of the last close, compared in TogglePopup.
    /// </summary>
    private float lastCloseTime = -1f;

    public DarkDropdown()
    {
        AddToClassList("dark-dropdown");

        field = new Button();
        field.AddToClassList("dark-dropdown-field");
        field.clicked += TogglePopup;
        Add(field);

        valueLabel = new Label();
        valueLabel.AddToClassList("dark-dropdown-value");
        field.Add(valueLabel);

        caret = new VisualElement();
        caret.AddToClassList("dark-dropdown-caret");
        caret.generateVisualContent += RefWindowGlyphs.DrawMenuCaret;
        field.Add(caret);
    }

    public void SetChoices(List<string> choices)
    {
        // Copies the list so later changes to the caller's list don't alter the items; the index
        // is kept while it is still in range.
        items = choices != null ? new List<string>(choices) : new List<string>();
        if (currentIndex >= items.Count)
        {
            currentIndex = -1;
        }
        RefreshField();
    }

    public List<string> GetChoices()
    {
        return new List<string>(items);
    }

    public void SetIndex(int i)
    {
        currentIndex = i >= 0 && i < items.Count ? i : -1;
        RefreshField();
    }

    public int GetIndex()
    {
        return currentIndex;
    }

    public string GetValue()
    {
        if (currentIndex < 0 || currentIndex >= items.Count)
        {
            return "";
        }
        return items[currentIndex];
    }

    private void RefreshField()
    {
        string v = GetValue();
        bool empty = string.IsNullOrEmpty(v);
        valueLabel.text = empty ? placeholder : v;
        if (empty)
        {
            valueLabel.AddToClassList("dark-dropdown-placeholder");
        }
        else
        {
            valueLabel.RemoveFromClassList("dark-dropdown-placeholder");
        }
        field.tooltip = empty ? placeholder : v;
    }

    private void TogglePopup()
    {
        if (popup != null)
        {
            ClosePopup();
            return;
        }
        if (items.Count == 0)
        {
            return;
        }
        // A press on the field while the popup is open first closes it through the root handler,
        // and then the click arrives; without this 0.15 s window the same click would reopen it.
        if (Time.unscaledTime - lastCloseTime < 0.15f)
        {
            return;
        }
        OpenPopup();
    }

    private void OpenPopup()
    {
        VisualElement root = panel != null ? panel.visualTree : null;
        if (root == null)
        {
            return;
        }
        // Prefers an element with class "app" as the host, falling back to the panel root.
        VisualElement host = root.Q(null, "app");
        if (host == null)
        {
            host = root;
        }

        popup = new VisualElement();
        popup.AddToClassList("dark-popup");

        for (int i = 0; i < items.Count; i++)
        {
            // Copies the loop variable so each click handler selects its own item.
            int idx = i;
            Button b = new Button();
            b.text = items[i];
            b.AddToClassList("dark-popup-item");
            if (i == currentIndex)
            {
                b.AddToClassList("dark-popup-item-active");
                if (theme == null)
                {
                    theme = UnityEngine.Object.FindObjectOfType<UIThemeController>();
                }
                if (theme != null)
                {
                    theme.SetAccentText(b, true);
                }
            }
            b.clicked += () =>
            {
                ClosePopup();
                if (idx == currentIndex)
                {
                    return;
                }
                currentIndex = idx;
                RefreshField();
                if (onIndexChanged != null)
                {
                    onIndexChanged(idx);
                }
            };
            popup.Add(b);
        }

        host.Add(popup);

        Rect fb = field.worldBound;
        popup.style.width = fb.width;
        popup.style.left = fb.x;
        // worldBound is captured once here, so the later overflow check uses the field position at
        // open time.
        popup.style.top = fb.y + fb.height + 2f;

        popup.RegisterCallback<GeometryChangedEvent>(evt =>
        {
            if (popup == null)
            {
                return;
            }
            float hostH = root.worldBound.height;
            float popupH = popup.resolvedStyle.height;
            // Example: a field at y 500 with height 24, a popup of height 200 and a root of height
            // 600 give 526 + 200, which exceeds 600, so top becomes 500 - 200 - 2 = 298, never
            // less than 4.
            if (fb.y + fb.height + 2f + popupH > hostH)
            {
                float above = fb.y - popupH - 2f;
                popup.style.top = Mathf.Max(4f, above);
            }
        });

        // TrickleDown makes the handler run before the pressed element's own handlers.
        root.RegisterCallback<PointerDownEvent>(OnRootPointerDown, TrickleDown.TrickleDown);
    }

    private void OnRootPointerDown(PointerDownEvent evt)
    {
        if (popup == null)
        {
            return;
        }
        VisualElement target = evt.target as VisualElement;
        // Walks up from the pressed element, so presses inside the popup keep it open.
        for (VisualElement t = target; t != null; t = t.parent)
        {
            if (t == popup)
            {
                return;
            }
        }
        ClosePopup();
    }

    public void ClosePopup()
    {
        if (popup == null)
        {
            return;
        }
        VisualElement root = popup.panel != null ? popup.panel.visualTree : null;
        if (root != null)
        {
            // Unregisters with the same phase it was registered with; otherwise the handler would
            // stay attached.
            root.UnregisterCallback<PointerDownEvent>(OnRootPointerDown, TrickleDown.TrickleDown);
        }
        if (popup.parent != null)
        {
            popup.parent.Remove(popup);
        }
        popup = null;
        lastCloseTime = Time.unscaledTime;
    }
}
