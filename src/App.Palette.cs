/*
 * Fills the application's resources with a base palette of solid brushes and font families, and
 * with one dictionary of brushes per theme variant. BuildPaletteResources lazily yields a brush
 * for each packed ARGB value and then the fonts. RegisterResources pairs those items with
 * PaletteKeys by position and puts them in a merged dictionary. It then has Look turn each list of
 * key and builder pairs into a theme dictionary by calling every builder once. Because the pairing
 * is positional, PaletteArgb and PaletteKeys must keep the same order for the brushes to land
 * under the right keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Styling;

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
        // Color.FromUInt32 reads each value as alpha, red, green and blue from the high byte down,
        // so a value's position here decides which key in PaletteKeys it lands under. As this is
        // an iterator, every enumeration makes new brushes.
        foreach (var argb in PaletteArgb)
            yield return new SolidColorBrush { Color = Color.FromUInt32(argb) };

        // Fonts follow the 31 brushes, so this is the 32nd item and pairs with FontUi, the key
        // after Tangerine.
        yield return new FontFamily(baseUri, "fonts:Inter#Inter");
        // The 33rd item pairs with FontGrid, the last key.
        yield return new FontFamily(baseUri, "fonts:JetBrainsMono#JetBrains Mono");
        // As the 34th item it comes after the 33 keys run out, and Zip stops at the shorter
        // sequence, so it is never stored.
        yield return new FontFamily(baseUri, "fonts:JetBrainsMono#JetBrains Mono");
    }
}

public partial class App
{
    // The palette's keys, one for each brush in declaration order, then the text font and the
    // monospace font; the monospace font's second slot has no key of its own and stays out.
    private static readonly string[] PaletteKeys =
    [
        "BorderSoft", "SwitchBorder", "ButtonBg", "SepInk", "Accent",
        "SwitchOn", "RowPickedIdle", "SeaInk", "InputBg", "CrumbInk",
        "RowHover", "ActFill", "SwitchBg", "FocusBorder", "ListBg",
        "Run", "RunBg", "RunBorder", "DotOk", "WarnBg",
        "WarnBorder", "DangerBg", "DangerBorder", "BurnInk", "PinBg",
        "PinBorder", "AmberInk", "AmberBorder", "DotWarn", "MarkInk",
        "Tangerine", "FontUi", "FontGrid",
    ];

    /// <summary>
    /// The palette goes into the application's resources, under every look; each look's
    /// brushes go into its theme dictionary. CodeDark and VaultDark inherit Dark and change only
    /// their inks and, for VaultDark, the grounds; Light stands on the palette alone.
    /// </summary>
    private void RegisterResources()
    {
        // Merged, because a dictionary's own keys are found before its theme dictionaries' and
        // would hide every look's brushes.
        var palette = new ResourceDictionary();
        // Zip pairs by position: the 31 brushes take the first 31 keys, BorderSoft through
        // Tangerine, and the fonts take FontUi and FontGrid. The avares URI names this
        // application's assembly as the base for the font names.
        foreach (var (key, value) in PaletteKeys.Zip(BuildPaletteResources(new Uri("avares://ObdaZa/"))))
            palette[key] = value;
        // With Light active, the Light dictionary has no Accent, so lookup falls through to this
        // palette's Accent brush; with Dark active, the Dark dictionary's Accent is found first.
        Resources.MergedDictionaries.Add(palette);
        // Keys such as AppBg, TextMain and TextMuted are set only in the theme dictionaries, not
        // in the palette. Several keys share a builder: TextMain and LogPlain both use Build_134,
        // but Look calls it separately for each key.
        Resources.ThemeDictionaries[ThemeVariant.Light] = Look(
            ("Tangerine", XamlClosure_1.Build_108), ("BurnInk", XamlClosure_1.Build_109), ("SeaInk", XamlClosure_1.Build_110),
            ("RowHover", XamlClosure_1.Build_111), ("AppBg", XamlClosure_1.Build_112), ("TextMuted", XamlClosure_1.Build_113),
            ("PinBg", XamlClosure_1.Build_114), ("PinBorder", XamlClosure_1.Build_115), ("AmberInk", XamlClosure_1.Build_116),
            ("WarnBorder", XamlClosure_1.Build_117), ("MarkInk", XamlClosure_1.Build_118), ("DotWarn", XamlClosure_1.Build_119),
            ("DotOk", XamlClosure_1.Build_120), ("SwitchBorder", XamlClosure_1.Build_121), ("ButtonBg", XamlClosure_1.Build_122),
            ("ListBg", XamlClosure_1.Build_123), ("BorderSoft", XamlClosure_1.Build_124), ("InputBg", XamlClosure_1.Build_125),
            ("FocusBorder", XamlClosure_1.Build_126), ("TextMain", XamlClosure_1.Build_134), ("LogPlain", XamlClosure_1.Build_134),
            ("SwitchBg", XamlClosure_1.Build_122), ("SwitchOn", XamlClosure_1.Build_121), ("SepInk", XamlClosure_1.Build_121),
            ("RowPickedIdle", XamlClosure_1.Build_114), ("RunBg", XamlClosure_1.Build_123), ("WarnBg", XamlClosure_1.Build_114),
            ("DangerBg", XamlClosure_1.Build_114), ("AmberBorder", XamlClosure_1.Build_115), ("ActBurnFill", XamlClosure_1.Build_109),
            ("Run", XamlClosure_1.Build_120), ("DotIdle", XamlClosure_1.Build_124), ("DotBad", XamlClosure_1.Build_109),
            ("ProgressInk", XamlClosure_1.Build_110), ("LogMuted", XamlClosure_1.Build_113), ("LogHead", XamlClosure_1.Build_110),
            ("LogGood", XamlClosure_1.Build_120), ("LogWarn", XamlClosure_1.Build_116), ("LogBad", XamlClosure_1.Build_109));
        // Dark sets grounds, borders and inks alike; a key it leaves out, such as CrumbInk, is
        // found in the palette.
        Resources.ThemeDictionaries[ThemeVariant.Dark] = Look(
            ("AppBg", XamlClosure_1.Build_144), ("ListBg", XamlClosure_1.Build_145), ("InputBg", XamlClosure_1.Build_146),
            ("ButtonBg", XamlClosure_1.Build_147), ("SwitchBg", XamlClosure_1.Build_148), ("SwitchOn", XamlClosure_1.Build_152),
            ("TextMain", XamlClosure_1.Build_155), ("LogPlain", XamlClosure_1.Build_156), ("TextMuted", XamlClosure_1.Build_157),
            ("BorderSoft", XamlClosure_1.Build_158), ("SwitchBorder", XamlClosure_1.Build_159), ("FocusBorder", XamlClosure_1.Build_160),
            ("SepInk", XamlClosure_1.Build_162), ("RowHover", XamlClosure_1.Build_163), ("DotIdle", XamlClosure_1.Build_165),
            ("Accent", XamlClosure_1.Build_166), ("SeaInk", XamlClosure_1.Build_167), ("LogMuted", XamlClosure_1.Build_168),
            ("RowPickedIdle", XamlClosure_1.Build_169), ("ActFill", XamlClosure_1.Build_171), ("LogHead", XamlClosure_1.Build_173),
            ("ProgressInk", XamlClosure_1.Build_173), ("Run", XamlClosure_1.Build_174), ("LogGood", XamlClosure_1.Build_174),
            ("RunBg", XamlClosure_1.Build_175), ("RunBorder", XamlClosure_1.Build_176), ("DotOk", XamlClosure_1.Build_177),
            ("WarnBg", XamlClosure_1.Build_178), ("WarnBorder", XamlClosure_1.Build_179), ("DangerBg", XamlClosure_1.Build_180),
            ("DangerBorder", XamlClosure_1.Build_181), ("AmberInk", XamlClosure_1.Build_182), ("AmberBorder", XamlClosure_1.Build_183),
            ("ActBurnFill", XamlClosure_1.Build_183), ("LogWarn", XamlClosure_1.Build_184), ("MarkInk", XamlClosure_1.Build_185),
            ("Tangerine", XamlClosure_1.Build_186), ("BurnInk", XamlClosure_1.Build_187), ("LogBad", XamlClosure_1.Build_187),
            ("DotBad", XamlClosure_1.Build_187), ("PinBg", XamlClosure_1.Build_188), ("PinBorder", XamlClosure_1.Build_189));
        // CodeDark's 17 entries are the same ink, dot and log keys, in the same order, that
        // VaultDark opens with, and no ground or border keys.
        Resources.ThemeDictionaries[CodeDark] = Look(
            ("AmberInk", XamlClosure_1.Build_127), ("Accent", XamlClosure_1.Build_128), ("Run", XamlClosure_1.Build_129),
            ("BurnInk", XamlClosure_1.Build_130), ("SeaInk", XamlClosure_1.Build_131), ("MarkInk", XamlClosure_1.Build_132),
            ("CrumbInk", XamlClosure_1.Build_133), ("DotIdle", XamlClosure_1.Build_134), ("DotOk", XamlClosure_1.Build_135),
            ("DotWarn", XamlClosure_1.Build_136), ("DotBad", XamlClosure_1.Build_137), ("LogPlain", XamlClosure_1.Build_138),
            ("LogMuted", XamlClosure_1.Build_139), ("LogHead", XamlClosure_1.Build_140), ("LogGood", XamlClosure_1.Build_141),
            ("LogWarn", XamlClosure_1.Build_142), ("LogBad", XamlClosure_1.Build_143));
        // VaultDark's 32 entries are those 17 keys followed by 15 more, AppBg through FocusBorder.
        Resources.ThemeDictionaries[VaultDark] = Look(
            ("AmberInk", XamlClosure_1.Build_190), ("Accent", XamlClosure_1.Build_191), ("Run", XamlClosure_1.Build_192),
            ("BurnInk", XamlClosure_1.Build_193), ("SeaInk", XamlClosure_1.Build_194), ("MarkInk", XamlClosure_1.Build_195),
            ("CrumbInk", XamlClosure_1.Build_196), ("DotIdle", XamlClosure_1.Build_197), ("DotOk", XamlClosure_1.Build_198),
            ("DotWarn", XamlClosure_1.Build_199), ("DotBad", XamlClosure_1.Build_200), ("LogPlain", XamlClosure_1.Build_201),
            ("LogMuted", XamlClosure_1.Build_202), ("LogHead", XamlClosure_1.Build_203), ("LogGood", XamlClosure_1.Build_204),
            ("LogWarn", XamlClosure_1.Build_205), ("LogBad", XamlClosure_1.Build_206), ("AppBg", XamlClosure_1.Build_207),
            ("ListBg", XamlClosure_1.Build_208), ("InputBg", XamlClosure_1.Build_209), ("ButtonBg", XamlClosure_1.Build_210),
            ("SwitchBg", XamlClosure_1.Build_211), ("RowPickedIdle", XamlClosure_1.Build_212), ("SwitchOn", XamlClosure_1.Build_213),
            ("RunBg", XamlClosure_1.Build_214), ("WarnBg", XamlClosure_1.Build_215), ("DangerBg", XamlClosure_1.Build_216),
            ("TextMain", XamlClosure_1.Build_217), ("TextMuted", XamlClosure_1.Build_218), ("BorderSoft", XamlClosure_1.Build_219),
            ("SwitchBorder", XamlClosure_1.Build_220), ("FocusBorder", XamlClosure_1.Build_221));
    }

    /// <summary>
    /// Builds one theme dictionary from key and builder pairs. Each call makes a fresh dictionary,
    /// so no two variants share one.
    /// </summary>
    private static ResourceDictionary Look(params (string Key, Func<IServiceProvider, object> Build)[] inks)
    {
        var look = new ResourceDictionary();
        // Every builder runs here, at registration, once per pair and with a null service
        // provider, and its result is stored as the value. The indexer overwrites, so a key given
        // twice would keep its last value.
        foreach (var (key, build) in inks) look[key] = build(null!);
        return look;
    }
}
