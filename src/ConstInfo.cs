/*
 * Holds the plugin identifier, name and version as constants used by the BepInPlugin attribute.
 */
namespace WWAG_EYE_MENU;

public class ConstInfo
{
    public const string PLUGIN_GUID = "WWAG_EYE_MENU";
    public const string PLUGIN_NAME = "WWAG_EYE_MENU";
    public const string PLUGIN_VERSION = "1.0.0";
}
