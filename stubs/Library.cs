// Stand-in for the instrument framework's module binding: it only says whether it can be bound.
namespace Agilent.B1500.Library
{
    public class ModuleBinding
    {
        public ModuleBinding(bool isBindable) { IsBindable = isBindable; }
        public bool IsBindable { get; private set; }
    }
}
