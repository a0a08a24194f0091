// Stand-in for the instrument framework's IV list sweep function: it holds its ten parts and copies
// them with their own Clone.
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;

namespace Agilent.B1500.Instrumentation.Models.TelbeTo.Functions
{
    public class IvListSweepSetupFunctionBase : Setup
    {
        public IvListSweepSetupFunctionBase(ISetupContext context, MultiChannelPortSetup port, IvListSweepSourceSetup sweep,
            MultiChannelBiasSetup bias, MultiChannelIvPulseSetup pulse, IvListSweepMonitorSetup monitor, IvListSweepTimingSetup timing,
            AdcSetup adc, WaitTimeSetup wait, MultiChannelSpguSetupStub spgu, SelectorSemiconductorRelaySetupStub selectorRelay)
        {
            Context = context; Port = port; Sweep = sweep; Bias = bias; Pulse = pulse; Monitor = monitor;
            Timing = timing; Adc = adc; Wait = wait; Spgu = spgu; SelectorRelay = selectorRelay;
        }

        protected IvListSweepSetupFunctionBase(IvListSweepSetupFunctionBase x)
            : this(x.Context, (MultiChannelPortSetup)x.Port.Clone(), (IvListSweepSourceSetup)x.Sweep.Clone(), (MultiChannelBiasSetup)x.Bias.Clone(),
                   (MultiChannelIvPulseSetup)x.Pulse.Clone(), (IvListSweepMonitorSetup)x.Monitor.Clone(), (IvListSweepTimingSetup)x.Timing.Clone(),
                   (AdcSetup)x.Adc.Clone(), (WaitTimeSetup)x.Wait.Clone(), (MultiChannelSpguSetupStub)x.Spgu.Clone(),
                   (SelectorSemiconductorRelaySetupStub)x.SelectorRelay.Clone())
        { }

        public MultiChannelPortSetup Port { get; private set; }
        public IvListSweepSourceSetup Sweep { get; private set; }
        public MultiChannelBiasSetup Bias { get; private set; }
        public MultiChannelIvPulseSetup Pulse { get; private set; }
        public IvListSweepMonitorSetup Monitor { get; private set; }
        public IvListSweepTimingSetup Timing { get; private set; }
        public AdcSetup Adc { get; private set; }
        public WaitTimeSetup Wait { get; private set; }
        public MultiChannelSpguSetupStub Spgu { get; private set; }
        public SelectorSemiconductorRelaySetupStub SelectorRelay { get; private set; }
    }
}
