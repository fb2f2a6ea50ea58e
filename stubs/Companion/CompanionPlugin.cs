// Stand-in for a companion mod: a plugin that brings its own Korean tables as embedded resources
// and hands them to LCKP through LocalizationApi, as companion mods do.
using BepInEx;
using LCKP;

namespace Companion
{
    [BepInPlugin("companion.tables", "Companion", "1.0.0")]
    [BepInDependency("dravatia.lckp")]
    public sealed class CompanionPlugin : BaseUnityPlugin
    {
        void Awake()
        {
            LocalizationApi.BeginExtension();
            LocalizationApi.RegisterExtensionData(typeof(CompanionPlugin).Assembly);
        }
    }
}
