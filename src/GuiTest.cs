using System.Collections.Generic;

/// <summary>
/// Debug overlay: the latest text under each key.
/// </summary>
public static class GuiTest
{
    private static Dictionary<string, string> s_strings = new Dictionary<string, string>();

    public static void AddGuiTestString(string key, string text)
    {
        s_strings[key] = text;
    }
}
