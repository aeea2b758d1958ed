// Stands in for the Corgi Engine asset's MoreMountains.Tools.InformationAttribute (inspector only).
namespace MoreMountains.Tools
{
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public partial class InformationAttribute : System.Attribute
	{
		public enum InformationType { Info }

		public InformationAttribute(string message, InformationType type, bool messageAfterProperty)
		{
		}
	}
}
