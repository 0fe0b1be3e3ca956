/*
 * Repeats the identifier, name and version strings of ConstInfo as constants in a static class.
 */
namespace WWAG_EYE_MENU;

public static class MyPluginInfo
{
    public const string PLUGIN_GUID = "WWAG_EYE_MENU";
    public const string PLUGIN_NAME = "WWAG_EYE_MENU";
    public const string PLUGIN_VERSION = "1.0.0";
}
