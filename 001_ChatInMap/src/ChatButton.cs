/*
 * Draws a flat 60×60 toolbar button with a hand-drawn speech-bubble icon, and opens or closes the
 * text input dialog when pressed. In _Ready it takes its tint from the Icon inside a sibling
 * EraseButton, caches its grandparent control and builds one localized hover tip. It then hooks
 * mouse enter and exit to set the hover flag, request a redraw, and show or hide the tip. _Draw
 * picks the hover colour or the base tint from that flag, so the icon recolours on the next frame.
 */
using Godot;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Nodes.HoverTips;

namespace ChatInMap;

public partial class ChatButton : Button
{
    private static readonly Color _iconHoverColor = new(0.4f, 1f, 0.5f, 1f);
    /// <summary>
    /// This is the fallback tint, used only when _Ready finds no sibling EraseButton with an Icon
    /// child.
    /// </summary>
    private Color _iconColor = new(0.55f, 0.55f, 0.6f, 1f);
    private bool _hovered;
    /// <summary>
    /// This is the grandparent control. The tip set is created under it and later removed from it,
    /// so ShowTip and HideTip must both use this same node.
    /// </summary>
    private Control? _toolbarParent;
    private HoverTip? _hoverTip;

    public ChatButton()
    {
        Name = "ChatButton";
        CustomMinimumSize = new Vector2(60, 60);
        Flat = true;
        FocusMode = FocusModeEnum.All;
    }

    public override void _Ready()
    {
        // Match EraseButton icon color
        var eraseIcon = (GetParent()?.FindChild("EraseButton", false, false) as Control)?.FindChild("Icon", true, false) as Control;
        if (eraseIcon != null)
            _iconColor = eraseIcon.SelfModulate;

        // Cache parent for hover tip positioning
        _toolbarParent = GetParent<Control>()?.GetParent<Control>();

        // Create hover tip once with localized text
        try
        {
            // If building the tip throws, _hoverTip stays null and ShowTip then does nothing.
            _hoverTip = new HoverTip(
                new LocString("ChatInMap", "CHAT_BUTTON.title"),
                new LocString("ChatInMap", "CHAT_BUTTON.description"));
        }
        catch { _hoverTip = null; }

        MouseEntered += () => { _hovered = true; QueueRedraw(); ShowTip(); };
        MouseExited += () => { _hovered = false; QueueRedraw(); HideTip(); };
    }

    public override void _Draw()
    {
        var color = _hovered ? _iconHoverColor : _iconColor;
        float cx = Size.X / 2;
        float cy = Size.Y / 2;

        // Speech bubble ~32px wide, ~22px tall
        float left = cx - 16f;
        // The top sits at cy - 14 so the 22px body plus the 7px tail spans cy - 14 to cy + 15,
        // which keeps the whole shape roughly centred.
        float top = cy - 14f;
        float bw = 32f;
        float bh = 22f;
        float right = left + bw;
        float bottom = top + bh;
        float tail = 7f;

        // Rectangle with tail at bottom-left
        var bubble = new Vector2[]
        {
            new(left, top), new(right, top), new(right, bottom),
            new(left + 14f, bottom), new(left + 2f, bottom + tail),
            new(left + 6f, bottom), new(left, bottom),
            new(left, top)
        };
        // The point list repeats its first point, so the polyline closes. Along the bottom edge
        // the tail dips from left + 14 down to left + 2 at bottom + 7, then rises back at left +
        // 6.
        DrawPolyline(bubble, color, 2.5f);

        // Text lines inside bubble
        float lineY = cy - 5f;
        DrawLine(new Vector2(cx - 10f, lineY), new Vector2(cx + 10f, lineY), color, 2f);
        DrawLine(new Vector2(cx - 10f, lineY + 7f), new Vector2(cx + 5f, lineY + 7f), color, 2f);
    }

    public override void _Pressed()
    {
        // Presses are ignored while text placement or the key-binding UI is open.
        if (DragPlaceHandler.IsActive || KeyBindUI.IsOpen) return;
        if (TextInputDialog.IsOpen)
            TextInputDialog.Close();
        else
            TextInputDialog.Open();
    }

    private void ShowTip()
    {
        try
        {
            if (_toolbarParent == null || _hoverTip == null) return;
            var tipSet = NHoverTipSet.CreateAndShow(_toolbarParent, _hoverTip);
            // Position: above the toolbar, to the right of the button
            tipSet.GlobalPosition = _toolbarParent.GlobalPosition + new Vector2(10, -132);
        }
        catch { }
    }

    private void HideTip()
    {
        if (_toolbarParent == null) return;
        NHoverTipSet.Remove(_toolbarParent);
    }
}
