// Stand-in for the SmartLocalization plugin: the handler of a language change.
namespace SmartLocalization
{
    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);
}
