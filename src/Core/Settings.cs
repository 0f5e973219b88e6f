using System.IO;
using System.Text.Json;

namespace ObdaZa.Core;

/// <summary>Что окно помнит между запусками: язык, тему, размер и место.</summary>
public sealed class Settings
{
    private static readonly JsonSerializerOptions Json = new() { WriteIndented = true };
    private static string File => Path.Combine(Paths.Config, "gui-settings.json");

    public string LanguageInUse { get; set; } = "ru";
    /// <summary>One of App.Variant's names: "vault" (the default), "dark", "codedark", "light".</summary>
    public string Look { get; set; } = "vault";
    public double Width { get; set; }
    public double Height { get; set; }
    public int X { get; set; }
    public int Y { get; set; }
    public bool Placed { get; set; }
    public bool Maximized { get; set; }

    /// <summary>A missing or broken file gives the defaults.</summary>
    public static Settings Load()
    {
        try { return JsonSerializer.Deserialize<Settings>(System.IO.File.ReadAllText(File), Json) ?? new(); }
        catch { return new(); }
    }

    public void Save()
    {
        try { System.IO.File.WriteAllText(File, JsonSerializer.Serialize(this, Json)); }
        catch (System.Exception error) { Journal.Add(Lang.F("[окно] настройки не сохранились: {0}", error.Message)); }
    }
}
