// Stand-in for UniRx (outside library): the game only imports the namespace.
namespace UniRx
{
}
