// Stand-in for DragonBones (outside asset): the game only imports the namespace.
namespace DragonBones
{
}
