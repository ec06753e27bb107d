// Stand-in for the QuareVex server (host): the in-memory store, one list of JSON records per collection, seeded with reference data and the system admin.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using QuareVex.Shared.Constants.Authentication;
using QuareVex.Shared.Constants.Permission;

namespace QuareVex.Server;

public class Store
{
    public static readonly JsonNodeOptions NodeOptions = new() { PropertyNameCaseInsensitive = true };

    private readonly Dictionary<string, List<JsonObject>> _collections = new(StringComparer.OrdinalIgnoreCase);

    public Dictionary<string, (string Name, string ContentType, byte[] Bytes)> Files { get; } = new();

    public Store()
    {
        using var seed = typeof(Store).Assembly.GetManifestResourceStream("seed.json")!;
        foreach (var (name, records) in JsonNode.Parse(seed, NodeOptions)!.AsObject().Where(p => !p.Key.StartsWith('_')))
            this[name].AddRange(records!.AsArray().Select(r => (JsonObject)r!.DeepClone()));

        // Reference data the code holds as constants: every *Ids class gives a collection of id/name records.
        var constants = typeof(Permissions).Assembly.GetTypes().Where(t => t.Namespace?.StartsWith("QuareVex.Shared.Constants") == true && t.Name.EndsWith("Ids"));
        foreach (var type in constants)
            this[type.Name[..^3]].AddRange(Literals(type).Select((f, i) => new JsonObject(NodeOptions)
            {
                ["id"] = f.Value, ["name"] = Regex.Replace(f.Name, "(?<=[a-z])(?=[A-Z])", " "), ["sortOrder"] = i
            }));
        this["AccountType"].AddRange(Literals(typeof(AccountType)).Select(f => new JsonObject(NodeOptions) { ["id"] = f.Value, ["name"] = f.Value }));
        this["TicketType"].AddRange(new[] { Shared.Entities.TicketType.DefectStory, Shared.Entities.TicketType.FeatureStory }
            .Select(t => new JsonObject(NodeOptions) { ["id"] = t.Id, ["name"] = t.Name }));

        var admin = new JsonObject(NodeOptions)
        {
            ["id"] = DefaultUsers.SystemAdminUser.Id,
            ["name"] = DefaultUsers.SystemAdminUser.Name,
            ["firstName"] = DefaultUsers.SystemAdminUser.FirstName,
            ["lastName"] = DefaultUsers.SystemAdminUser.LastName,
            ["email"] = DefaultUsers.SystemAdminUser.UserName,
            ["userName"] = DefaultUsers.SystemAdminUser.UserName,
            ["tenantId"] = this["Tenant"][0]["id"]!.DeepClone(),
            ["clientId"] = null,
            ["isActive"] = true,
            ["accountType"] = AccountType.SystemAdmin,
            ["accountTypes"] = new JsonArray(AccountType.SystemAdmin, AccountType.CompanyUser),
            ["permissions"] = new JsonArray(typeof(Permissions).GetNestedTypes().SelectMany(Literals).Select(f => (JsonNode)f.Value).ToArray())
        };
        this["User"].Add(admin);
    }

    private static IEnumerable<(string Name, string Value)> Literals(Type type) =>
        type.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral).Select(f => (f.Name, (string)f.GetRawConstantValue()!));

    public List<JsonObject> this[string collection] =>
        _collections.TryGetValue(collection, out var list) ? list : _collections[collection] = new List<JsonObject>();

    public static string? Id(JsonObject record) => record["id"]?.ToString();

    public JsonObject? Find(string collection, string? id) => this[collection].FirstOrDefault(r => id != null && Id(r) == id);

    /// <summary>Keeps the posted record under its id (a new id when it has none); an existing record takes the posted values.</summary>
    public JsonObject Save(string collection, JsonObject posted, string? userId, string? tenantId)
    {
        if (string.IsNullOrEmpty(Id(posted)))
            posted["id"] = Guid.NewGuid().ToString();
        if (Find(collection, Id(posted)) is { } existing)
        {
            foreach (var (key, value) in posted.ToList())
                existing[key] = value?.DeepClone();
            return existing;
        }
        var record = (JsonObject)posted.DeepClone();
        if (record["dateCreatedUtc"]?.ToString() is null or "0001-01-01T00:00:00" or "0001-01-01T00:00:00Z")
            record["dateCreatedUtc"] = DateTime.UtcNow;
        if (record["createdById"] is null)
            record["createdById"] = userId;
        if (record.ContainsKey("tenantId") && record["tenantId"] is null)
            record["tenantId"] = tenantId;
        this[collection].Add(record);
        return record;
    }

    public JsonObject? Remove(string collection, string? id)
    {
        var record = Find(collection, id);
        if (record != null)
            this[collection].Remove(record);
        return record;
    }

    /// <summary>The display name of a record: Name, FullName, Title, first and last name, or Email.</summary>
    /// <summary>The name of the record with that id, or null when there is none.</summary>
    public string? NameOf(string collection, string? id) => Find(collection, id) is { } record ? NameOf(record) : null;

    public static string? NameOf(JsonObject record) =>
        (record["name"] ?? record["fullName"] ?? record["title"])?.ToString()
        ?? (record["firstName"] != null ? $"{record["firstName"]} {record["lastName"]}" : record["email"]?.ToString());

    public static JsonSerializerOptions Json => JsonSerializerOptions.Web;
}
