using System.Collections.Generic;
using MiniJSON;

public static class NoteToJson
{
    /// <summary>
    /// The notes as a JSON array of {"row", "col", "value"}, in the order they were added.
    /// </summary>
    public static string KeyListToJson(List<JwKey> keyList)
    {
        List<object> notes = new List<object>();
        foreach (JwKey key in keyList)
        {
            Dictionary<string, object> note = new Dictionary<string, object>();
            note["row"] = key.RowId;
            note["col"] = key.ColId;
            note["value"] = key.Value;
            notes.Add(note);
        }
        return Json.Serialize(notes);
    }
}
