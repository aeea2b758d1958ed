// Stand-in for InControl's PlayerActionSet (outside asset): a set of named actions and the
// options used while listening for new bindings.
using System;

namespace InControl
{
	public abstract partial class PlayerActionSet
	{
		public BindingListenOptions ListenOptions = new BindingListenOptions();

		protected PlayerAction CreatePlayerAction(string name)
		{
			return new PlayerAction(name);
		}

		protected PlayerTwoAxisAction CreateTwoAxisPlayerAction(PlayerAction negativeX, PlayerAction positiveX, PlayerAction negativeY, PlayerAction positiveY)
		{
			return new PlayerTwoAxisAction(negativeX, positiveX, negativeY, positiveY);
		}
	}

	public partial class BindingListenOptions
	{
		public bool IncludeUnknownControllers;
		public uint MaxAllowedBindings;
		public Func<PlayerAction, BindingSource, bool> OnBindingFound;
		public Action<PlayerAction, BindingSource> OnBindingAdded;
		public Action<PlayerAction, BindingSource, BindingSourceRejectionType> OnBindingRejected;
	}

	public enum BindingSourceRejectionType
	{
		None
	}
}
