/*
 * Detects the game's language once by reading "language" from a settings.save file under the Godot
 * user data directory, then serves UI text from an in-memory table keyed by text key and language
 * code. Get calls Load lazily on first use, so callers need not call Load themselves. Lookup falls
 * back from the detected language to English and then to the key itself. The params overload feeds
 * that result to string.Format.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using MegaCrit.Sts2.Core.Logging;

namespace ChatInMap;

/// <summary>
/// 자체 다국어 지원. 게임 설정에서 언어를 감지하여 적절한 텍스트를 제공.
/// </summary>
public static class Locale
{
    /// <summary>
    /// Default language code, kept whenever detection finds nothing usable or throws.
    /// </summary>
    private static string _lang = "eng";
    private static bool _loaded;

    /// <summary>현재 감지된 언어 코드 (eng, kor, jpn, zhs, zht)</summary>
    public static string CurrentLang => _lang;

    /// <summary>게임 설정에서 언어를 감지.</summary>
    public static void Load()
    {
        if (_loaded) return;
        // Set before any file work, so a failed or empty detection is never retried on later
        // calls.
        _loaded = true;

        try
        {
            string userDataDir = Godot.OS.GetUserDataDir();
            if (Directory.Exists(userDataDir))
            {
                // Searches subfolders recursively. The first file, in enumeration order, that
                // holds a non-empty language string decides the result, and files without one are
                // skipped.
                foreach (string f in Directory.GetFiles(userDataDir, "settings.save", SearchOption.AllDirectories))
                {
                    string json = File.ReadAllText(f);
                    using JsonDocument doc = JsonDocument.Parse(json);
                    // If the root is not a JSON object, TryGetProperty throws, and the catch below
                    // handles it like any other read or parse failure.
                    if (doc.RootElement.TryGetProperty("language", out JsonElement langEl))
                    {
                        string? loc = langEl.GetString();
                        if (!string.IsNullOrEmpty(loc))
                        {
                            // Only the four listed codes pass through unchanged; any other value,
                            // for example "fra", becomes "eng", matching the languages present in
                            // Strings.
                            _lang = loc switch
                            {
                                "kor" => "kor",
                                "jpn" => "jpn",
                                "zhs" => "zhs",
                                "zht" => "zht",
                                _ => "eng"
                            };
                            MainFile.Logger.Info($"Locale: {loc} → {_lang}");
                            // Returning here skips the reset to "eng" after the try block.
                            return;
                        }
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            // Covers file access errors, malformed JSON and non-string language values. Only the
            // message is logged, and detection falls through to English.
            MainFile.Logger.Warn($"Failed to detect language: {e.Message}");
        }
        // Reached when no settings file supplies a non-empty language, or after an exception.
        _lang = "eng";
    }

    /// <summary>키워드에 대한 현재 언어 텍스트 반환.</summary>
    public static string Get(string key)
    {
        // Lazy detection, so the first lookup triggers the settings scan.
        if (!_loaded) Load();
        if (Strings.TryGetValue(key, out Dictionary<string, string>? translations))
        {
            if (translations.TryGetValue(_lang, out string? text)) return text;
            if (translations.TryGetValue("eng", out string? fallback)) return fallback;
        }
        // An unknown key is returned as the text itself, so Get("missing") yields "missing" rather
        // than null.
        return key;
    }

    /// <summary>{0}, {1} 포맷 인자 지원.</summary>
    public static string Get(string key, params object[] args)
    {
        // For example, Get("hint", "F2") with _lang "kor" formats "[{0}] 텍스트 그리기" into "[F2] 텍스트
        // 그리기". Braces in the looked-up text are treated as format items.
        return string.Format(Get(key), args);
    }

    /// <summary>
    /// Outer key is the text key and inner key the language code. Each entry here supplies all five
    /// codes, so the English fallback in Get only matters for entries that lack one.
    /// </summary>
    private static readonly Dictionary<string, Dictionary<string, string>> Strings = new()
    {
        ["title"] = new() { ["eng"]="Draw Text on Map", ["kor"]="맵에 글자 그리기", ["jpn"]="マップにテキストを描く", ["zhs"]="在地图上绘制文字", ["zht"]="在地圖上繪製文字" },
        ["placeholder"] = new() { ["eng"]="Type here... (Shift+Enter = newline)", ["kor"]="여기에 입력... (Shift+Enter = 줄바꿈)", ["jpn"]="ここに入力... (Shift+Enter = 改行)", ["zhs"]="在此输入... (Shift+Enter = 换行)", ["zht"]="在此輸入... (Shift+Enter = 換行)" },
        ["font"] = new() { ["eng"]="Font:", ["kor"]="폰트:", ["jpn"]="フォント:", ["zhs"]="字体:", ["zht"]="字體:" },
        ["size"] = new() { ["eng"]="Size:", ["kor"]="크기:", ["jpn"]="サイズ:", ["zhs"]="大小:", ["zht"]="大小:" },
        ["keys"] = new() { ["eng"]="⚙ Keybinds", ["kor"]="⚙ 단축키", ["jpn"]="⚙ キー設定", ["zhs"]="⚙ 快捷键", ["zht"]="⚙ 快捷鍵" },
        ["cancel"] = new() { ["eng"]="Cancel", ["kor"]="취소", ["jpn"]="キャンセル", ["zhs"]="取消", ["zht"]="取消" },
        ["keybind_title"] = new() { ["eng"]="Keybind Settings", ["kor"]="단축키 설정", ["jpn"]="キーバインド設定", ["zhs"]="快捷键设置", ["zht"]="快捷鍵設定" },
        ["key_textinput"] = new() { ["eng"]="Open Text Input:", ["kor"]="텍스트 입력 열기:", ["jpn"]="テキスト入力:", ["zhs"]="打开文本输入:", ["zht"]="開啟文字輸入:" },
        ["key_clear"] = new() { ["eng"]="Clear All Drawings:", ["kor"]="그림 전체 삭제:", ["jpn"]="全描画を消去:", ["zhs"]="清除所有绘图:", ["zht"]="清除所有繪圖:" },
        ["key_press"] = new() { ["eng"]=">>> Press a key <<<", ["kor"]=">>> 키를 누르세요 <<<", ["jpn"]=">>> キーを押してください <<<", ["zhs"]=">>> 请按任意键 <<<", ["zht"]=">>> 請按任意鍵 <<<" },
        ["close"] = new() { ["eng"]="Close", ["kor"]="닫기", ["jpn"]="閉じる", ["zhs"]="关闭", ["zht"]="關閉" },
        ["no_fonts"] = new() { ["eng"]="(no fonts found)", ["kor"]="(폰트 없음)", ["jpn"]="(フォントなし)", ["zhs"]="(未找到字体)", ["zht"]="(未找到字體)" },
        ["hint"] = new() { ["eng"]="[{0}] Draw Text", ["kor"]="[{0}] 텍스트 그리기", ["jpn"]="[{0}] テキスト描画", ["zhs"]="[{0}] 绘制文字", ["zht"]="[{0}] 繪製文字" },
        ["place_hint"] = new() { ["eng"]="Click to place | Right-click to cancel | Ctrl+Scroll to resize", ["kor"]="클릭 배치 | 우클릭 취소 | Ctrl+스크롤 크기 조절", ["jpn"]="クリックで配置 | 右クリックで取消 | Ctrl+スクロールでサイズ変更", ["zhs"]="点击放置 | 右键取消 | Ctrl+滚轮调整大小", ["zht"]="點擊放置 | 右鍵取消 | Ctrl+滾輪調整大小" },
        ["toast_drawn"] = new() { ["eng"]="Text placed on map", ["kor"]="맵에 텍스트를 그렸습니다", ["jpn"]="マップにテキストを描きました", ["zhs"]="已在地图上放置文字", ["zht"]="已在地圖上放置文字" },
        ["toast_cleared"] = new() { ["eng"]="All drawings cleared", ["kor"]="모든 그림을 삭제했습니다", ["jpn"]="すべての描画を消去しました", ["zhs"]="已清除所有绘图", ["zht"]="已清除所有繪圖" },
        ["toast_conflict"] = new() { ["eng"]="Key conflict: {0} was unbound", ["kor"]="키 충돌: {0} 해제됨", ["jpn"]="キー競合: {0} を解除しました", ["zhs"]="按键冲突: 已解除 {0}", ["zht"]="按鍵衝突: 已解除 {0}" },
        ["toast_empty"] = new() { ["eng"]="Please enter text", ["kor"]="텍스트를 입력하세요", ["jpn"]="テキストを入力してください", ["zhs"]="请输入文字", ["zht"]="請輸入文字" },
    };
}
