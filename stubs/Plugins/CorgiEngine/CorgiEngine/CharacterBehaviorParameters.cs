// Stands in for the Corgi Engine asset's CharacterBehaviorParameters.
using System;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Movement and health tuning of a character.
	/// </summary>
	[Serializable]
	public partial class CharacterBehaviorParameters
	{
		public float WalkSpeed = 6f;
		public float SpeedAccelerationOnGround = 20f;
		public float SpeedAccelerationInAir = 5f;
		public float JumpHeight = 3f;
		public int NumberOfJumps = 2;
		public int MaxHealth = 100;
	}
}
