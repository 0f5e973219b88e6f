/*
 * Describes schema fields and their choice options as they are deserialized from JSON. The
 * properties marked JsonIgnore are computed for display only, choosing between the Ru text and the
 * plain text through Lang.Pick. FieldKinds.Text turns any JSON value into a string, and Option.Key
 * uses it to compare option values.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ObdaZa.Core;

/// <summary>Одно поле формы, ровно так, как его описала схема.</summary>
public sealed class Field
{
    public string Id { get; set; } = "";
    public string Kind { get; set; } = "";
    public string Group { get; set; } = "";
    public string Beside { get; set; } = "";
    public string Label { get; set; } = "";
    public string LabelRu { get; set; } = "";
    public string Hint { get; set; } = "";
    public string HintRu { get; set; } = "";
    public string Tooltip { get; set; } = "";
    public string TooltipRu { get; set; } = "";
    public string Placeholder { get; set; } = "";
    /// <summary>
    /// When the schema has no default, this stays default(JsonElement), whose kind is Undefined,
    /// and FieldKinds.Text turns that into "".
    /// </summary>
    public JsonElement Default { get; set; }
    public bool Advanced { get; set; }
    public List<Option> Options { get; set; } = new();
    public string OptionsError { get; set; } = "";
    /// <summary>
    /// These stay null when the schema leaves them out.
    /// </summary>
    public double? Min { get; set; }
    public double? Max { get; set; }
    public double? Step { get; set; }
    public bool Obvious { get; set; }
    public int MinSelected { get; set; }

    [JsonIgnore] public string Name => Lang.Pick(LabelRu, Label);
    /// <summary>
    /// An obvious field shows no note under itself, but Tip still includes the hint.
    /// </summary>
    [JsonIgnore] public string Note => Obvious ? "" : Lang.Pick(HintRu, Hint);
    [JsonIgnore] public string Tip
    {
        get
        {
            var plain = Lang.Pick(HintRu, Hint);
            var tip = Lang.Pick(TooltipRu, Tooltip);
            // When both texts exist, they are joined with a blank line between them; otherwise Tip
            // is whichever one is present, or "".
            if (plain.Length > 0 && tip.Length > 0) return plain + "\n\n" + tip;
            return plain.Length > 0 ? plain : tip;
        }
    }

    /// <summary>Под какой группой это поле разместится: сам каждый раз причесывается один и тот же список слов.</summary>
    [JsonIgnore] public string GroupName => Group switch
    {
        "source" => Lang.T("Источник"),
        "options" => Lang.T("Опции"),
        "format" => Lang.T("Формат"),
        "output" => Lang.T("Результат"),
        "run" => Lang.T("Запуск"),
        "encoding" => Lang.T("Кодирование"),
        "preset" => Lang.T("Профиль"),
        "parameters" or "" => Lang.T("Параметры"),
        _ => char.ToUpperInvariant(Group[0]) + Group[1..].Replace('_', ' '),
    };
}

/// <summary>Один вариант выбора.</summary>
public sealed class Option
{
    public JsonElement Value { get; set; }
    public string Label { get; set; } = "";
    public string LabelRu { get; set; } = "";
    public string Icon { get; set; } = "";
    public string Tone { get; set; } = "";

    [JsonIgnore] public string Name => Lang.Pick(LabelRu, Label);
    /// <summary>
    /// Different JSON kinds can share one key. For example, the number 1 and the string "1" both
    /// give "1".
    /// </summary>
    [JsonIgnore] public string Key => FieldKinds.Text(Value);
}

public static class FieldKinds
{
    public static readonly string[] Known = { "checkbox", "checkboxes", "radio", "select", "number", "text" };
    /// <summary>
    /// Numbers use the invariant culture with up to twelve decimals, no exponent and no trailing
    /// zeros, so 2.50 gives "2.5" and 3.0 gives "3". Objects and arrays come back as their raw JSON
    /// text.
    /// </summary>
    public static string Text(JsonElement value) => value.ValueKind switch
    {
        JsonValueKind.String => value.GetString() ?? "",
        JsonValueKind.Number => value.GetDouble().ToString("0.############", System.Globalization.CultureInfo.InvariantCulture),
        JsonValueKind.True => "true",
        JsonValueKind.False => "false",
        JsonValueKind.Null or JsonValueKind.Undefined => "",
        _ => value.GetRawText(),
    };
}
