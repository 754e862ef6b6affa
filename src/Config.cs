/// <summary>
/// Build-wide settings.
/// </summary>
public static class Config
{
    public const string version = "1.12";
}
