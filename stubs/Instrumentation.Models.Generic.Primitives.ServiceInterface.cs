// Stand-in for the instrument framework's resource descriptors: the base of every unit.
namespace Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface
{
    public interface IResourceDescriptor { }
    public abstract class ResourceDescriptor : IResourceDescriptor { }
}
