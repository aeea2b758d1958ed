// Stands in for the studio's level layout kind in its fork of the Corgi Engine asset's LevelManager.
namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Whether level segments are laid out side by side or stacked.
	/// </summary>
	public enum ELevelBuilding
	{
		HORZ_Building,
		VERT_Building
	}
}
