// Namespaces of the instrument framework that the library names in a using directive but takes no
// type from.
namespace Agilent.B1500.InterOpModels { internal static class NamespaceMarker { } }
namespace Agilent.B1500.Nls { internal static class NamespaceMarker { } }
namespace Agilent.B1500.Instrumentation.Models.Spa.Functions { internal static class NamespaceMarker { } }
