using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls.Shapes;
using Avalonia.Media;
using Lucide.Avalonia;

namespace ObdaZa;

/// <summary>
/// The window's signs: Lucide's icons by their names ("undo-2", "check-check"), drawn as strokes
/// in a 10-unit box. A name Lucide lacks is unknown; Lucide's former names "history" and "trash-2"
/// stand for today's "rotate-ccw-clock" and "trash".
/// </summary>
public static class Icons
{
    // Lucide draws on a 24-unit grid.
    private const double Grid = 24;
    private static readonly Dictionary<string, string?> Data = new();
    private static readonly Dictionary<string, string> Former = new() { ["history"] = "rotate-ccw-clock", ["trash-2"] = "trash" };

    private static string? PathData(string key)
    {
        if (string.IsNullOrEmpty(key)) return null;
        lock (Data)
        {
            if (Data.TryGetValue(key, out var known)) return known;
            // "undo-2" is the kind Undo2, "check-check" is CheckCheck.
            var name = string.Concat(Former.GetValueOrDefault(key, key).Split('-').Select(part => part.Length == 0 ? "" : char.ToUpperInvariant(part[0]) + part[1..]));
            return Data[key] = Enum.TryParse<LucideIconKind>(name, false, out var kind) ? kind.GetGeometryData() : null;
        }
    }

    public static bool Has(string key) => PathData(key) is not null;

    /// <summary>A fresh geometry for the key, scaled into a 10-unit box, or null for an unknown key.</summary>
    public static Geometry? Glyph(string key)
    {
        if (PathData(key) is not { } data) return null;
        var glyph = Geometry.Parse(data);
        glyph.Transform = new ScaleTransform(10 / Grid, 10 / Grid);
        return glyph;
    }

    /// <summary>An icon path (class "icon") for the key, or null for an unknown key.</summary>
    public static Path? Sign(string key) => Glyph(key) is { } glyph ? new Path { Classes = { "icon" }, Tag = key, Data = glyph } : null;

    /// <summary>The sign at the given size, stroked in the tone when there is one.</summary>
    public static Path? Face(string key, IBrush? tone, double size)
    {
        if (Sign(key) is not { } sign) return null;
        sign.Width = sign.Height = size;
        sign.Stretch = Stretch.Uniform;
        if (tone is not null) sign.Stroke = tone;
        return sign;
    }
}
