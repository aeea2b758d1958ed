// Stands in for the Corgi Engine asset's MoreMountains.CorgiEngine.CharacterCapabilities.SwitchAppareance: the game only imports the namespace.
namespace MoreMountains.CorgiEngine.CharacterCapabilities.SwitchAppareance
{
}
