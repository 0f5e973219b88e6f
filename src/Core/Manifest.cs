/*
 * Describes a tree of steps read from JSON with snake_case names, case-insensitive matching and
 * numbers allowed as strings. Parse deserializes the tree and then links each node to its parent;
 * Parent is not in the JSON and is null until then. All walks the main tree depth-first, each node
 * before its children. Operations and Find also scan the top-level Maintenance nodes but not their
 * children. Node picks its texts for the current language through Lang.Pick and groups its
 * children into cards.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ObdaZa.Core;

public sealed class Manifest
{
    private static readonly JsonSerializerOptions Json = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
        PropertyNameCaseInsensitive = true,
        NumberHandling = JsonNumberHandling.AllowReadingFromString,
    };

    public static Manifest Parse(string json)
    {
        // The JSON literal null gives no object and throws.
        var parsed = JsonSerializer.Deserialize<Manifest>(json, Json)
                     ?? throw new JsonException("the door gave no manifest");
        // Top-level nodes of both lists get a null parent, and their descendants are linked
        // recursively.
        foreach (var node in parsed.Nodes) Bind(node, null);
        foreach (var node in parsed.Maintenance) Bind(node, null);
        return parsed;
    }

    private static void Bind(Node node, Node? parent)
    {
        node.Parent = parent;
        foreach (var child in node.Children) Bind(child, node);
    }

    public List<Node> Nodes { get; set; } = [];
    public List<Node> Maintenance { get; set; } = [];
    public string Version { get; set; } = "";
    public ProjectPaths Paths { get; set; } = new();

    public IEnumerable<Node> All() => Nodes.SelectMany(Walk);

    private static IEnumerable<Node> Walk(Node node)
    {
        yield return node;
        foreach (var child in node.Children)
            foreach (var item in Walk(child)) yield return item;
    }

    // Запуски (Runs) = реальные операции: все runnable-узлы основного дерева + Maintenance.
    public IEnumerable<Node> Operations() => All().Concat(Maintenance).Where(node => node.Runs);

    /// <summary>
    /// Duplicate ids resolve to the first match, with the main tree searched before Maintenance.
    /// </summary>
    public Node? Find(string id) => All().Concat(Maintenance).FirstOrDefault(node => node.Id == id);
}

public sealed class ProjectPaths
{
    public string Root { get; set; } = "";
    public string Input { get; set; } = "";
    public string Output { get; set; } = "";
    public string Logs { get; set; } = "";
    public string Report { get; set; } = "";
    public string Config { get; set; } = "";
    public string Workspace { get; set; } = "";
}

public sealed class Node
{
    public string Id { get; set; } = "";

    public string Title { get; set; } = "";
    public string TitleRu { get; set; } = "";
    public string Description { get; set; } = "";
    public string DescriptionRu { get; set; } = "";
    public string Tooltip { get; set; } = "";
    public string TooltipRu { get; set; } = "";
    public string Kind { get; set; } = "";
    public string Icon { get; set; } = "";
    public bool Workbench { get; set; }
    public string Block { get; set; } = "";
    public string BlockRu { get; set; } = "";
    /// Id соседнего шага, в карточке которого этот узел стоит, а не своей карточкой.
    public string Beside { get; set; } = "";

    public List<Field> Fields { get; set; } = [];
    public List<Node> Children { get; set; } = [];

    /// <summary>
    /// Recomputed on each read, so it follows the current language, with the other language's text
    /// as fallback when empty.
    /// </summary>
    [JsonIgnore] public string Name => Lang.Pick(TitleRu, Title);
    [JsonIgnore] public string About => Lang.Pick(DescriptionRu, Description);
    [JsonIgnore] public string Tip => Lang.Pick(TooltipRu, Tooltip);
    [JsonIgnore] public string BlockName => Lang.Pick(BlockRu, Block);
    /// <summary>
    /// Only the exact, case-sensitive kind "dangerous" counts.
    /// </summary>
    [JsonIgnore] public bool Dangerous => Kind == "dangerous";

    [JsonIgnore]
    public IEnumerable<Field> FormFields => Fields;

    /// <summary>
    /// Marks a real operation; Operations keeps only nodes with this flag.
    /// </summary>
    public bool Runs { get; set; }
    public bool Direct { get; set; }

    /// Родительский узел; проставляется при разборе манифеста.
    [JsonIgnore]
    public Node? Parent { get; set; }

    /// Карточки шага: каждый дочерний узел — своя карточка, кроме тех, чей `Beside`
    /// указывает на дочерний узел со своими полями (без подшагов и без `Beside`);
    /// такие идут гостями в карточке этого узла.
    public List<(Node Card, List<Node> Guests)> Cards()
    {
        // Hosts are children with fields, no children of their own and no Beside. Example: A is a
        // host, B has Beside "A", C has Beside "X" with no such host. The result is A with guest
        // B, and C on its own card.
        var hosts = Children
            .Where(child => child.Fields.Count > 0 && child.Children.Count == 0 && child.Beside.Length == 0)
            .Select(child => child.Id)
            .ToHashSet();
        var cards = new List<(Node, List<Node>)>();
        // Children pointing at a host get no card of their own. Cards and guests keep the order of
        // Children.
        foreach (var child in Children.Where(child => !hosts.Contains(child.Beside)))
            cards.Add((child, Children
                .Where(guest => guest.Beside == child.Id && hosts.Contains(child.Id))
                .ToList()));
        return cards;
    }
}
