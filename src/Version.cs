/// <summary>
/// Holds current version 1.12 and minimum version 1.10; STRING is built as "1.12".
/// </summary>
public static class Version {
    public const int MAJOR = 1;
    public const int MINOR = 12;
    public const int MIN_MAJOR = 1;
    public const int MIN_MINOR = 10;
    public const string POSTFIX = "";
    public static readonly string STRING = MAJOR + "." + MINOR;
}
