/// <summary>
/// Two static hashtables shared across the assembly; both start null.
/// </summary>
internal class SharedTables
{
    internal static System.Collections.Hashtable FirstTable;
    internal static System.Collections.Hashtable SecondTable;
}
