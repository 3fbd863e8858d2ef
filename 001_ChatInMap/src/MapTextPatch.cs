/*
 * Patches NMapDrawings._Ready with a Harmony postfix that remembers the drawings node, attaches a
 * TextHotkeyHandler child and inserts a ChatButton into the DrawingTools toolbar. The handler
 * loads Config and Locale once it is ready, then routes key presses. In _Input, Escape closes one
 * popup. In _UnhandledInput, keys go to KeyBindUI capture while the panel is open; otherwise they
 * toggle the text dialog or clear the drawings. When the handler leaves the tree, it closes every
 * popup.
 */
using Godot;
using HarmonyLib;
using MegaCrit.Sts2.Core.Nodes.GodotExtensions;
using MegaCrit.Sts2.Core.Nodes.Screens.Map;

namespace ChatInMap;

/// <summary>
/// 在 NMapDrawings._Ready 执行后，向绘制工具栏注入文本按钮，
/// 并添加快捷键处理节点。
/// </summary>
[HarmonyPatch(typeof(NMapDrawings), nameof(NMapDrawings._Ready))]
public static class MapTextPatch
{
    public static NMapDrawings Drawings { get; private set; }

    [HarmonyPostfix]
    public static void Postfix(NMapDrawings __instance)
    {
        try
        {
            // This is overwritten each time a drawings node becomes ready; IsMapReady checks that
            // the stored one is still valid and in the tree.
            Drawings = __instance;

            // 快捷键处理器（ESC 关闭各弹窗）
            __instance.AddChild(new TextHotkeyHandler());

            // 找到工具栏并注入文本按钮
            NinePatchRect toolbar = __instance.GetTree()?.Root?.FindChild("DrawingTools", true, false) as NinePatchRect;
            HBoxContainer column = toolbar?.GetChild<HBoxContainer>(0);
            if (column != null)
            {
                column.AddChild(new ChatButton());
                // 插入新按钮后加宽容器
                toolbar.Size += new Vector2(60, 0);
            }
        }
        catch (System.Exception ex)
        {
            MainFile.Logger.Warn("MapTextPatch failed: " + ex.Message);
        }
    }

    public static bool IsMapReady()
    {
        return Drawings != null
            && GodotObject.IsInstanceValid(Drawings)
            && Drawings.IsInsideTree();
    }
}

/// <summary>
/// 快捷键处理节点：
/// - 文本输入键：开关文本输入
/// - 清除图纸键：清除地图上的绘制
/// - 键位设置面板打开时：记录新键位
/// - ESC：关闭各弹窗
/// </summary>
public class TextHotkeyHandler : Node
{
    public override void _Ready()
    {
        // Both are loaded before any key is handled, since the input handlers read Config.Data and
        // Locale.
        Config.Load();
        Locale.Load();
    }

    public override void _ExitTree()
    {
        // The popups are not necessarily children of this node (KeyBindUI sits on the root), so
        // they are closed explicitly.
        TextInputDialog.Close();
        DragPlaceHandler.Cancel();
        KeyBindUI.Close();
    }

    public override void _Input(InputEvent @event)
    {
        if (!(@event is InputEventKey evt) || !evt.Pressed) return;

        // Escape is handled in _Input so it runs before GUI and unhandled input. It closes only
        // the first open item, checked in the order: key panel, drag, dialog.
        if (evt.Keycode == Key.Escape && MapTextPatch.IsMapReady())
        {
            if (KeyBindUI.IsOpen)
            {
                KeyBindUI.Close();
                GetViewport().SetInputAsHandled();
            }
            else if (DragPlaceHandler.IsActive)
            {
                DragPlaceHandler.Cancel();
                GetViewport().SetInputAsHandled();
            }
            else if (TextInputDialog.IsOpen)
            {
                TextInputDialog.Close();
                GetViewport().SetInputAsHandled();
            }
        }
    }

    public override void _UnhandledInput(InputEvent @event)
    {
        if (!(@event is InputEventKey evt) || !evt.Pressed) return;
        if (!MapTextPatch.IsMapReady()) return;

        // KeyBindUI 打开时，用它的按键处理逻辑
        if (KeyBindUI.IsOpen)
        {
            // While the panel is open, every key goes to capture and the method returns, so
            // hotkeys never fire during rebinding.
            if (KeyBindUI.HandleKeyInput(evt.Keycode))
            {
                GetViewport().SetInputAsHandled();
            }
            return;
        }

        // 文本输入键
        if (evt.Keycode == Config.Data.TextInputKey)
        {
            // The text key does nothing during a drag; otherwise it toggles the dialog.
            if (DragPlaceHandler.IsActive) return;
            if (TextInputDialog.IsOpen) TextInputDialog.Close();
            else TextInputDialog.Open();
            GetViewport().SetInputAsHandled();
        }
        // 清除图纸键
        else if (evt.Keycode == Config.Data.ClearDrawingsKey)
        {
            if (TextInputDialog.IsOpen || DragPlaceHandler.IsActive || KeyBindUI.IsOpen) return;
            NMapDrawings drawings = MapTextPatch.Drawings;
            if (drawings != null && GodotObject.IsInstanceValid(drawings))
            {
                drawings.ClearDrawnLinesLocal();
                Toast.Show(Locale.Get("toast_cleared"));
            }
            // The key is consumed even when no valid drawings node exists to clear.
            GetViewport().SetInputAsHandled();
        }
    }
}
