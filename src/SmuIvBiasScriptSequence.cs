/*
 * Sequence of bias channels whose factory makes a scriptable bias channel for each SMU resource.
 * Create returns null for any other kind of resource descriptor.
 */
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    /// <summary>
    /// Sequence that builds scriptable bias channels for each resource.
    /// </summary>
    public class SmuIvBiasScriptSequence :
        SmuIvBiasSetupSequence
    {
        protected override SmuIvBiasSetup Create(ISetupContext context, IResourceDescriptor resDscr)
        {
            SmuDescriptor smuDscr = resDscr as SmuDescriptor;

            if (smuDscr != null)
            {
                // The channel gets the sequence's setup context and this SMU's descriptor, so it
                // starts with fresh current and voltage bias scripts.
                return new SmuIvBiasScript(context, smuDscr);
            }
            return null;
        }

        public SmuIvBiasScriptSequence() { }
        /// <summary>
        /// Copy constructor for Clone; copying the held channels is left to the base class.
        /// </summary>
        protected SmuIvBiasScriptSequence(SmuIvBiasScriptSequence x) : base(x) { }

        public override object Clone()
        {
            return new SmuIvBiasScriptSequence(this);
        }
    }
}
