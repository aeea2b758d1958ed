// Stands in for the Corgi Engine asset's CorgiControllerState.
namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Where the controller touched something during its last move.
	/// </summary>
	public partial class CorgiControllerState
	{
		public bool IsCollidingRight;
		public bool IsCollidingLeft;
		public bool IsCollidingAbove;
		public bool IsCollidingBelow;
		public bool WasGroundedLastFrame;

		public bool IsGrounded
		{
			get { return IsCollidingBelow; }
		}

		public void Reset()
		{
			IsCollidingLeft = false;
			IsCollidingRight = false;
			IsCollidingAbove = false;
			IsCollidingBelow = false;
		}
	}
}
