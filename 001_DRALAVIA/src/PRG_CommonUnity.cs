// The studio's PRG_CommonUnity library, whose source is not here; game files only import the namespace.
namespace PRG_CommonUnity
{
}
