// Stands in for the Corgi Engine asset's CharacterBehaviorState, with the studio's flags.
namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// What the character is doing right now.
	/// </summary>
	public partial class CharacterBehaviorState
	{
		public bool CanMoveFreely = true;
		public bool CanShoot = true;
		public bool CanMelee = true;
		public bool IsDead;
		public bool Jumping;
		public bool JustStartedJumping;
		public bool DoubleJumping;
		public bool LadderClimbing;
		public bool Firing;
		public bool FiringStop;
		/// 3 is straight ahead
		public int FiringDirection = 3;
		public bool MeleeAttacking;

		// DRALAVIA >>>
		public bool InputVerticalDown;
		public bool InputVerticalUp;
		public bool Hurting;
		public bool SeasonChange;
		public bool HoleDetected;
		public bool Zipline;
		public bool InBossFight;
		public bool IsOutro;
		public bool Potion;
		public bool MeleeAttackDone;
		// DRALAVIA <<<
	}
}
