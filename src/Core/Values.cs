using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ObdaZa.Core;

/// <summary>Значения полей формы: по одному на идентификатор поля, пока их не изменили — умолчания манифеста.</summary>
public sealed class Values
{
    private readonly Dictionary<string, string> _set = new();

    /// <summary>Raised with the field id, only when a value really changes.</summary>
    public event Action<string>? Changed;

    /// <summary>
    /// The manifest default as text; a checkboxes default is a list and becomes its keys, one per line.
    /// </summary>
    private static string Default(Field field) => field.Default.ValueKind == JsonValueKind.Array
        ? string.Join('\n', field.Default.EnumerateArray().Select(FieldKinds.Text))
        : FieldKinds.Text(field.Default);

    public string Get(Field field) => _set.TryGetValue(field.Id, out var value) ? value : Default(field);

    public void Set(Field field, string value)
    {
        if (Get(field) == value) return;
        _set[field.Id] = value;
        Changed?.Invoke(field.Id);
    }

    public bool IsOn(Field field) => Get(field) == "true";

    public List<string> Picked(Field field) => Get(field).Split('\n', StringSplitOptions.RemoveEmptyEntries).ToList();

    /// <summary>Checkbox rows compare as sets: the order the flags were pressed in is no change.</summary>
    public bool IsChanged(Field field) => field.Kind == "checkboxes"
        ? !Picked(field).ToHashSet().SetEquals(Default(field).Split('\n', StringSplitOptions.RemoveEmptyEntries))
        : Get(field) != Default(field);

    public void Reset(IEnumerable<Field> fields)
    {
        foreach (var field in fields) Set(field, Default(field));
    }

    /// <summary>
    /// The node's values as a JSON object for the door, typed by field kind: a flag is a boolean,
    /// a number a number, a choice the option's own value, a checkbox row a list of them.
    /// </summary>
    public string ForDoor(Node node)
    {
        var values = new JsonObject();
        foreach (var field in node.FormFields)
        {
            var text = Get(field);
            values[field.Id] = field.Kind switch
            {
                "checkbox" => JsonValue.Create(text == "true"),
                "number" => double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number)
                    ? JsonValue.Create(number) : null,
                "checkboxes" => new JsonArray(Picked(field).Select(key => Option(field, key)).ToArray()),
                "radio" or "select" => Option(field, text),
                _ => JsonValue.Create(text),
            };
        }
        return values.ToJsonString();
    }

    private static JsonNode? Option(Field field, string key) =>
        field.Options.FirstOrDefault(option => option.Key == key) is { } option
            ? JsonNode.Parse(option.Value.GetRawText())
            : JsonValue.Create(key);

    /// <summary>The node's fields that differ from the manifest, with their values.</summary>
    public Dictionary<string, string> ChangedOf(Node node) =>
        node.FormFields.Where(IsChanged).ToDictionary(field => field.Id, Get);
}
