using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Media;

namespace ObdaZa;

public partial class App : Application
{
    // Palette brushes declared in the application resources, in declaration order.
    private static readonly uint[] PaletteArgb =
    [
        0xFF2C3644, 0xFF2A3341, 0xFF232B37, 0xFF2A3341, 0xFF01AAFF,
        0xFF1E5B85, 0xFF14374E, 0xFF5CC2D6, 0xFF161B1F, 0xFF5B6A74,
        0x0FFFFFFF, 0xFF2A7488, 0xFF18232A, 0xFF27485C, 0xFF232C32,
        0xFF2DB56A, 0xFF10301A, 0xFF228B22, 0xFF06B025, 0xFF33200C,
        0xFF8F4B0A, 0xFF3A2109, 0xFFB85C0B, 0xFFF57C00, 0xFF3A2F1D,
        0xFFB0782F, 0xFFF0C878, 0xFF7A6334, 0xFFD99642, 0xFFD9B27C,
        0xFFF28500,
    ];

    /// <summary>
    /// The palette brushes followed by the text and monospace font families,
    /// resolved against the application's base URI.
    /// </summary>
    private static IEnumerable<object> BuildPaletteResources(Uri? baseUri)
    {
        // Each entry becomes its own brush, so the palette and the brushes always match one for
        // one in count and order.
        foreach (var argb in PaletteArgb)
            yield return new SolidColorBrush { Color = Color.FromUInt32(argb) };

        // The fonts follow the brushes, so their position depends on the palette's length; adding
        // a colour moves them along.
        yield return new FontFamily(baseUri, "fonts:Inter#Inter");
        yield return new FontFamily(baseUri, "fonts:JetBrainsMono#JetBrains Mono");
        // The monospace family is yielded twice, filling two consecutive slots with the same font.
        yield return new FontFamily(baseUri, "fonts:JetBrainsMono#JetBrains Mono");
    }
}
