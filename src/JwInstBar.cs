using System;

/// <summary>
/// The bar of instruments under the note grid: one cell an instrument across the screen's width.
/// </summary>
public class JwInstBar
{
    public static readonly int maxRows = Enum.GetValues(typeof(InstrumentStyle)).Length;
}
