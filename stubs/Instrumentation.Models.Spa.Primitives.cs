// Stand-in for the instrument framework's parameter translators (identity) and two option sets of
// the instrument: series resistors and selector semiconductor relay states.
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.Spa.Primitives
{
    public interface IParameterTranslator { object Translate(string text); }
    public interface IParameterTranslatorSet { IParameterTranslator Unit { get; } }

    public static class Resistor
    {
        public static readonly IDescriptor[] Set = NamedDescriptor.SetOf("NONE", "1MOHM");
        public static IDescriptor FindInSet(string text) { return DescriptorFinder.Find(text, Set); }
    }

    public static class SemiconductorRelayState
    {
        public static readonly IDescriptor[] Set = NamedDescriptor.SetOf("OPEN", "CLOSE");
        public static IDescriptor FindInSet(string text) { return DescriptorFinder.Find(text, Set); }
    }
}
