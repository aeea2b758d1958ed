// Namespace the shop files import; nothing from it is used.
namespace DRALAVIA.GUI
{
}
