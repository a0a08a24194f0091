/*
 * Keeps an ordered set of sweep-range setups and overrides the base factory so new items are
 * SmuIvSweepRangeScript objects. The explicit indexer can then cast them to the script interface.
 */
using Agilent.B1500.Instrumentation;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    public class SmuIvSweepRangeScriptSequence :
        SmuIvSweepRangeSetupSequence,
        ISmuIvSweepRangeScriptSequence
    {
        ISmuIvSweepRangeScript ISmuIvSweepRangeScriptSequence.this[int index]
        {
            get
            {
                // An element supplied through the setups array constructor that is not a script
                // throws InvalidCastException here.
                return (ISmuIvSweepRangeScript)base[index];
            }
        }

        protected override SmuIvSweepRangeSetup Create(ISetupContext context, IResourceDescriptor resDscr)
        {
            SmuDescriptor smuDscr = resDscr as SmuDescriptor;

            // A descriptor that is not an SmuDescriptor produces a null item instead of an
            // exception.
            if (smuDscr != null)
            {
                return new SmuIvSweepRangeScript(context, smuDscr);
            }
            return null;
        }

        public SmuIvSweepRangeScriptSequence() { }
        public SmuIvSweepRangeScriptSequence(SmuIvSweepRangeSetup[] setups)
            : base(setups)
        {
        }
        protected SmuIvSweepRangeScriptSequence(SmuIvSweepRangeScriptSequence x) : base(x) { }

        public override object Clone()
        {
            return new SmuIvSweepRangeScriptSequence(this);
        }
    }
}
