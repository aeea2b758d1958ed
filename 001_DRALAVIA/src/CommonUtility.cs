// The studio's CommonUtility library, whose source is not here; game files only import the namespace.
namespace CommonUtility
{
}
