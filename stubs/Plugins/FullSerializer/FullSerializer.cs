// Stand-in for FullSerializer (outside library): the game only imports the namespace.
namespace FullSerializer
{
}
