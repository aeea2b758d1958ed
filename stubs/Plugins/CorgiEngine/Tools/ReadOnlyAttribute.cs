// Stands in for the Corgi Engine asset's MoreMountains.Tools.ReadOnlyAttribute (inspector only).
namespace MoreMountains.Tools
{
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public partial class ReadOnlyAttribute : System.Attribute
	{
	}
}
