// Stand-in for ProCamera2D (outside asset): the game only imports the namespace.
namespace Com.LuisPedroFonseca.ProCamera2D
{
}
