/*
 * Keeps an ordered set of pulse channel setups and makes the base sequence's factory produce
 * SmuIvPulseChannelScript items. The script-typed indexer can then hand those items out through
 * the script interface.
 */
using Agilent.B1500.Instrumentation;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    public class SmuIvPulseChannelScriptSequence :
        SmuIvPulseChannelSetupSequence,
        ISmuIvPulseChannelScriptSequence
    {
        ISmuIvPulseChannelScript ISmuIvPulseChannelScriptSequence.this[int index]
        {
            get
            {
                // An item passed in through the setups array constructor that is not a script
                // makes this cast throw InvalidCastException.
                return (ISmuIvPulseChannelScript)base[index];
            }
        }

        protected override SmuIvPulseChannelSetup Create(ISetupContext context, IResourceDescriptor resDscr)
        {
            SmuDescriptor smuDscr = resDscr as SmuDescriptor;

            // A resource that is not an SMU gives null here rather than an exception, so callers
            // of Create must handle a missing item.
            if (smuDscr != null)
            {
                return new SmuIvPulseChannelScript(context, smuDscr);
            }
            return null;
        }

        public SmuIvPulseChannelScriptSequence() { }
        public SmuIvPulseChannelScriptSequence(SmuIvPulseChannelSetup[] setups)
            : base(setups)
        {
        }
        protected SmuIvPulseChannelScriptSequence(SmuIvPulseChannelScriptSequence x) : base(x) { }

        public override object Clone()
        {
            return new SmuIvPulseChannelScriptSequence(this);
        }
    }
}
