/*
 * Turns Enter into a submit action for a focused TextEdit, while Shift+Enter inserts a newline
 * instead. Both cases mark the event handled so the TextEdit does not also receive the key.
 */
using System;
using Godot;

namespace ChatInMap;

public partial class EnterKeyHandler : Node
{
    public Action? OnSubmit;

    public TextEdit? TargetTextEdit;

    public override void _Input(InputEvent @event)
    {
        // Keys pass through untouched unless a target is set and currently has focus.
        if (TargetTextEdit == null || !TargetTextEdit.HasFocus())
            return;

        if (@event is InputEventKey { Pressed: true, Keycode: Key.Enter or Key.KpEnter } keyEvent)
        {
            if (keyEvent.ShiftPressed)
            {
                TargetTextEdit.InsertTextAtCaret("\n");
                GetViewport().SetInputAsHandled();
            }
            else
            {
                GetViewport().SetInputAsHandled();
                OnSubmit?.Invoke();
            }
        }
    }
}
