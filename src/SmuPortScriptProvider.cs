/*
 * Supplies SmuPortScript objects from the port-setup provider's factory, so ports created through
 * it accept script text for their unit.
 */
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    public class SmuPortScriptProvider :
        SmuPortSetupProvider
    {
        protected override ChannelUnitPortSetup Create(ISetupContext context, SmuDescriptor smuDscr)
        {
            return new SmuPortScript(context, smuDscr);
        }
    }
}
