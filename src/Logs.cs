/// <summary>
/// Formats with string.Format, so its rules and exceptions apply unchanged.
/// </summary>
public static class Logs
{
    public static string  Fmt( string format, params object[] args )
    {
        return string.Format( format, args );
    }
}
