// Stand-in for the instrument's option sets: switch states, post-sweep output, sweep loci and the
// low-state switch, a few named values each.
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics
{
    public class Switch : NamedDescriptor
    {
        private Switch(string name) : base(name) { }
        public static readonly Switch On = new Switch("ON");
        public static readonly Switch Off = new Switch("OFF");
        public static readonly Switch[] Set = { On, Off };
        public static Switch FindInSet(string text) { return (Switch)DescriptorFinder.Find(text, Set); }
    }

    public static class PostSweepOutput
    {
        public static readonly IDescriptor[] Set = NamedDescriptor.SetOf("START", "STOP");
        public static IDescriptor FindInSet(string text) { return DescriptorFinder.Find(text, Set); }
    }

    public static class SweepMode
    {
        public static readonly IDescriptor[] Loci = NamedDescriptor.SetOf("SINGLE", "DOUBLE");
        public static IDescriptor FindInLoci(string text) { return DescriptorFinder.Find(text, Loci); }
    }

    public static class LowStateSwitch
    {
        public static readonly IDescriptor[] Set = NamedDescriptor.SetOf("GROUND", "FLOAT");
        public static IDescriptor FindInSet(string text) { return DescriptorFinder.Find(text, Set); }
    }
}
