// Stands in for the Corgi Engine asset's MoreMountains.InventoryEngine: the game only imports the namespace.
namespace MoreMountains.InventoryEngine
{
}
