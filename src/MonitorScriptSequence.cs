using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    /// <summary>
    /// Sequence that builds scriptable monitors for each resource.
    /// </summary>
    public class MonitorScriptSequence :
        MonitorSetupSequence,
        IMonitorScriptSequence
    {
        /// <summary>
        /// Non-SMU resources get no monitor; null is returned rather than an exception.
        /// </summary>
        protected override SmuIvMonitorSetup Create(ISetupContext context, IResourceDescriptor resDscr)
        {
            SmuDescriptor smuDscr = resDscr as SmuDescriptor;

            if (smuDscr != null)
            {
                return new SmuIvMonitorScript(context, smuDscr);
            }
            return null;
        }

        public MonitorScriptSequence() { }
        protected MonitorScriptSequence(MonitorScriptSequence x) : base(x) { }

        public override object Clone()
        {
            return new MonitorScriptSequence(this);
        }
    }
}
