/*
 * Gives buttons an accent hover colour. On pointer enter, the text takes the theme's current
 * accent. On pointer leave, the inline colour is cleared so the stylesheet colour applies again.
 */
using UnityEngine.UIElements;

public static class AccentHoverButton
{
    public static void AttachAll(UIThemeController theme, params Button[] buttons)
    {
        if (buttons == null) return;
        foreach (var b in buttons)
        {
            if (b == null) continue;
            var button = b;
            button.RegisterCallback<PointerEnterEvent>(e =>
            {
                if (theme != null) button.style.color = theme.GetAccent();
            });
            button.RegisterCallback<PointerLeaveEvent>(e => button.style.color = StyleKeyword.Null);
        }
    }
}
