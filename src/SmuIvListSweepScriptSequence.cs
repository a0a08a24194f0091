/*
 * Sequence of list sweep channels whose factory builds a scriptable list sweep channel for each
 * SMU resource. Create returns null for any other kind of resource descriptor.
 */
using Agilent.B1500.Instrumentation;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    /// <summary>
    /// Sequence that builds scriptable list sweep channels for each resource.
    /// </summary>
    public class SmuIvListSweepScriptSequence :
        SmuIvListSweepSetupSequence
    {
        protected override SmuIvListSweepSetup Create(ISetupContext context, IResourceDescriptor resDscr)
        {
            SmuDescriptor smuDscr = resDscr as SmuDescriptor;

            if (smuDscr != null)
            {
                // Each channel gets the sequence's setup context and this SMU's descriptor, and
                // starts with fresh current and voltage script sweeps.
                return new SmuIvListSweepScript(context, smuDscr);
            }
            return null;
        }

        public SmuIvListSweepScriptSequence() { }
        /// <summary>
        /// Copy constructor for Clone; copying the held channels is left to the base class.
        /// </summary>
        protected SmuIvListSweepScriptSequence(SmuIvListSweepScriptSequence x) : base(x) { }

        public override object Clone()
        {
            return new SmuIvListSweepScriptSequence(this);
        }
    }
}
