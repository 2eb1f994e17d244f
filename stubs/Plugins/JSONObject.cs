// Replacement for the JSONObject plug-in, with the members that the app's scripts call.
// The parsing is handed on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

public class JSONObject
{
    readonly JsonElement value;
    public List<JSONObject> list;

    /// <summary>Text that isn't JSON, such as a failed request's error, gives an object with no keys.</summary>
    public JSONObject(string text) : this(Parse(text)) { }

    static JsonElement Parse(string text)
    {
        try { return JsonDocument.Parse(text).RootElement; }
        catch (JsonException) { return default; }
    }

    JSONObject(JsonElement value)
    {
        this.value = value;
        list = value.ValueKind == JsonValueKind.Array ? value.EnumerateArray().Select(v => new JSONObject(v)).ToList()
            : value.ValueKind == JsonValueKind.Object ? value.EnumerateObject().Select(p => new JSONObject(p.Value)).ToList()
            : new List<JSONObject>();
    }

    /// <summary>Null only where the key is missing.</summary>
    public JSONObject this[string key] =>
        value.ValueKind == JsonValueKind.Object && value.TryGetProperty(key, out var found) ? new JSONObject(found) : null;

    public JSONObject this[int index] => list[index];

    public int Count => list.Count;

    /// <summary>The value's JSON text: a string keeps its quotes, a JSON null gives null.</summary>
    public override string ToString() =>
        value.ValueKind == JsonValueKind.String ? "\"" + value.GetString() + "\"" : value.GetRawText();
}
