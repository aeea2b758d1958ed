// Stands in for the Corgi Engine asset's damage kind, a studio addition to its TakeDamage signatures.
namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Normal hits, and potion hits, which get through an enemy's invulnerability.
	/// </summary>
	public enum DamageType
	{
		Normal,
		Potion
	}
}
