// The studio's PRG_Common library, whose source is not here; game files only import the namespace.
namespace PRG_Common
{
}
