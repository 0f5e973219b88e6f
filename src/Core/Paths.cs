using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.Json;

namespace ObdaZa.Core;

/// <summary>Что запускать: программа, ее аргументы и переменные окружения.</summary>
public sealed class Launch
{
    public string Exe { get; init; } = "";
    public List<string> Args { get; init; } = new();
    public Dictionary<string, string> Env { get; init; } = new();
}

/// <summary>Куда ведет и где ищет то, что лежит рядом.</summary>
public static class Paths
{
    public const string DoorName = "browsers_cli.cmd";

    /// <summary>Берет указанный корень продукта, если такая папка есть.</summary>
    public static void Use(string root)
    {
        // A missing or invalid folder leaves the current root unchanged.
        try { if (Directory.Exists(root)) Root = Path.GetFullPath(root).TrimEnd('\\', '/'); }
        catch { }
    }

    /// <summary>
    /// Trailing separators are dropped so App compares equal to Root and to Path.GetDirectoryName
    /// results.
    /// </summary>
    public static string App { get; } = AppContext.BaseDirectory.TrimEnd('\\', '/');
    public static string Root { get; private set; } = FindRoot();
    /// <summary>Готовая сборка: окно лежит в папке App прямо в корне продукта.</summary>
    public static bool Released => string.Equals(Path.GetDirectoryName(App), Root, StringComparison.OrdinalIgnoreCase)
        && string.Equals(Path.GetFileName(App), "App", StringComparison.OrdinalIgnoreCase);
    private static string FindRoot()
    {
        // Идет вверх от папки окна до первой, где лежит дверь продукта.
        for (var dir = new DirectoryInfo(App); dir is not null; dir = dir.Parent)
            if (File.Exists(Path.Combine(dir.FullName, DoorName))) return dir.FullName;
        // With no door found upward, the window folder serves as the root.
        return App;
    }
    public static string Door => Path.Combine(Root, DoorName);
    public static string DoorScript => Path.Combine(Root, "system_core", "cli.py");
    public static string Python
    {
        get
        {
            // The flat runtime layout is tried before the nested one; an empty string means no
            // interpreter was found.
            foreach (var rel in new[] { @"runtime\python.exe", @"runtime\python\python.exe" })
            {
                var p = Path.Combine(Root, rel);
                if (File.Exists(p)) return p;
            }
            return "";
        }
    }
    public static string ProjectConfig => Path.Combine(Root, "config");
    /// <summary>Свои настройки лежат рядом с теми, что уже были у продукта, но только для готовой сборки: экзешник не пишет мимо папки, из которой его запускают.</summary>
    public static string Config
    {
        get
        {
            var dir = Path.Combine(Released ? Root : App, "config");
            // Reading the property creates the folder, so callers can write into it at once.
            Directory.CreateDirectory(dir); return dir;
        }
    }
    /// <summary>Логи: в готовой сборке в корне продукта, иначе рядом с окном.</summary>
    public static string Logs
    {
        get
        {
            var dir = Path.Combine(Released ? Root : App, "logs");
            Directory.CreateDirectory(dir); return dir;
        }
    }
    private static string? _session;
    /// <summary>Временная папка этого запуска окна.</summary>
    public static string Session
    {
        get
        {
            // The process id keeps two open windows from sharing one temporary folder.
            if (_session is null) _session = Path.Combine(Path.GetTempPath(), $"browsers_window_{Process.GetCurrentProcess().Id}");
            Directory.CreateDirectory(_session);
            return _session;
        }
    }
    /// <summary>Удаляет временную папку запуска, если она была заведена.</summary>
    public static void DropSession()
    {
        // Only a folder this process created through Session is deleted; failures are ignored.
        try { if (_session is not null && Directory.Exists(_session)) Directory.Delete(_session, true); } catch { }
    }
    /// <summary>Версия продукта из config/version.json, а если ее не прочитать — пустая строка.</summary>
    public static string Version
    {
        get
        {
            try
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(ProjectConfig, "version.json")));
                // A missing file, bad JSON or a non-string version all give an empty string.
                return doc.RootElement.TryGetProperty("version", out var v) ? v.GetString() ?? "" : "";
            }
            catch { return ""; }
        }
    }

    /// <summary>Путь относительно корня продукта, если он лежит внутри него; иначе полный путь.</summary>
    public static string Short(string? path)
    {
        if (string.IsNullOrEmpty(path)) return "";
        try
        {
            var full = Path.GetFullPath(path);
            if (string.Equals(full, Root, StringComparison.OrdinalIgnoreCase)) return ".";
            // The separator is part of the prefix, so a sibling such as "RootOther" is not taken
            // as inside Root.
            if (full.StartsWith(Root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)) return full.Substring(Root.Length + 1);
            return full;
        }
        catch { return path; }
    }

    /// <summary>Полный путь: без кавычек, с раскрытыми переменными окружения, относительный — от корня продукта.</summary>
    public static string Full(string? path)
    {
        // Surrounding quotes from pasted paths are removed, with spaces trimmed inside and outside
        // them.
        var value = (path ?? "").Trim().Trim('"').Trim();
        if (value.Length == 0) return "";
        try
        {
            value = Environment.ExpandEnvironmentVariables(value);
            // Relative paths resolve against the product root, not the current directory.
            var full = Path.GetFullPath(Path.IsPathRooted(value) ? value : Path.Combine(Root, value));
            // Корень системы или диска сокращать нельзя: это не папка, он сам дом.
            return full.Length > (Path.GetPathRoot(full)?.Length ?? 0) ? full.TrimEnd('\\', '/') : full;
        }
        catch { return value; }
    }
}
