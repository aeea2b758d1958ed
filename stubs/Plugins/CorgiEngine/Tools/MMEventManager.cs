// Stands in for the Corgi Engine asset's MoreMountains.Tools.MMEventManager (string events).
namespace MoreMountains.Tools
{
	public static partial class MMEventManager
	{
		/// <summary>
		/// Broadcasts a named event. Nothing in the game registers a listener, so no one is told.
		/// </summary>
		public static void TriggerEvent(string eventName)
		{
		}
	}
}
