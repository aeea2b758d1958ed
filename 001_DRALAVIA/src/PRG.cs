// The studio's PRG library, whose source is not here; game files only import these namespaces.
namespace PRG.UtilityBase
{
}
