// Stand-in for SensorToolkit (outside asset): the game only imports the namespace.
namespace SensorToolkit
{
}
