// Stands in for the Corgi Engine asset's IPlayerRespawnListener interface.
namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Told by its checkpoint when the player respawns there.
	/// </summary>
	public partial interface IPlayerRespawnListener
	{
		void onPlayerRespawnInThisCheckpoint(CheckPoint checkpoint, CharacterBehavior player);
	}
}
