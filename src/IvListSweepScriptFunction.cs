/*
 * Builds a list-sweep measurement from ten script parts (port, sweep source, bias, pulse, monitor,
 * timing, ADC, wait, SPGU and selector relay) held by the base function. Typed properties cast the
 * base parts to their script classes, and explicit interface members hand out the same objects.
 * Evaluate, Pack and Unpack fan out to each part in a fixed order, and only port and monitor
 * receive the translations and translator set during Unpack. CreateMinimum builds a function from
 * the SMUs in the context's configuration map, using one virtual SMU when the map lists none.
 */
using Object = System.Object;
using String = System.String;
using Double = System.Double;
using Int32 = System.Int32;
using Boolean = System.Boolean;
using Type = System.Type;
using Single = System.Single;
using Exception = System.Exception;
using ObsoleteAttribute = System.ObsoleteAttribute;
using IParameterPack = Agilent.B1500.Transport.IParameterPack;
using Parameter = Agilent.B1500.Transport.Parameter;
using Translation = Agilent.B1500.Transport.Translation;
using TranslationSet = Agilent.B1500.Transport.TranslationSet;
using IParameterTranslatorSet = Agilent.B1500.Instrumentation.Models.Spa.Primitives.IParameterTranslatorSet;
using ResourceDescriptor = Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface.ResourceDescriptor;
using Setup = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.Setup;
using ISetupContext = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ISetupContext;
using SmuDescriptor = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface.SmuDescriptor;
using SmuIvBiasSetup = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.SmuIvBiasSetup;
using SmuIvListSweepSetup = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.SmuIvListSweepSetup;
using SmuListSweepSetup = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.SmuListSweepSetup;
using SmuDescriptorSet = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface.SmuDescriptorSet;
using IvListSweepSetupFunctionBase = Agilent.B1500.Instrumentation.Models.TelbeTo.Functions.IvListSweepSetupFunctionBase;
using IvListSweepMonitorSetup = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.IvListSweepMonitorSetup;
using IvListSweepTimingSetup = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.IvListSweepTimingSetup;
using IvListSweepSourceSetup = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.IvListSweepSourceSetup;
using SelectorSemiconductorRelaySetupStub = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.SelectorSemiconductorRelaySetupStub;
using MultiChannelPortSetup = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.MultiChannelPortSetup;
using MultiChannelBiasSetup = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.MultiChannelBiasSetup;
using MultiChannelIvPulseSetup = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.MultiChannelIvPulseSetup;
using MultiChannelSpguSetupStub = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.MultiChannelSpguSetupStub;
using AdcSetup = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.AdcSetup;
using WaitTimeSetup = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.WaitTimeSetup;
using NullSetupContext = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.NullSetupContext;
using MonitorSetupSequence = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.MonitorSetupSequence;
using DefaultParameterTranslatorSet = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.DefaultParameterTranslatorSet;

using IIvListSweepScriptFunction = Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.IIvListSweepScriptFunction;
using IIvListSweepSourceScript = Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.IIvListSweepSourceScript;
using IIvListSweepMonitorScript = Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.IIvListSweepMonitorScript;
using IIvListSweepTimingScript = Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.IIvListSweepTimingScript;
using IAdcScript = Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.IAdcScript;
using IWaitTimeScript = Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.IWaitTimeScript;
using ISelectorSemiconductorRelayScript = Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.ISelectorSemiconductorRelayScript;
using IMultiChannelPortScript = Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.IMultiChannelPortScript;
using IMultiChannelBiasScript = Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.IMultiChannelBiasScript;
using IMultiChannelIvPulseScript = Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.IMultiChannelIvPulseScript;
using IMultiChannelSpguScript = Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.IMultiChannelSpguScript;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    public class IvListSweepScriptFunction : IvListSweepSetupFunctionBase,
                                             IIvListSweepScriptFunction
    {
        /// <summary>
        /// Rejects a null context before any configuration is read.
        /// </summary>
        public static IvListSweepScriptFunction CreateMinimum(ISetupContext context)
        {
            Throw.ForNull(context);
            return FabricateMinimum(context);
        }

        public IvListSweepScriptFunction()
            : this(Setup.GlobalContext)
        { }

        /// <summary>
        /// Each part is passed as its script subclass, which is what lets the casting properties
        /// below succeed.
        /// </summary>
        public IvListSweepScriptFunction(ISetupContext context)
            : base(context,
                   new MultiChannelPortScript(),
                   new IvListSweepSourceScript(),
                   new MultiChannelBiasScript(),
                   new MultiChannelIvPulseScript(),
                   new IvListSweepMonitorScript(),
                   new IvListSweepTimingScript(),            
                   new AdcScript(),
                   new WaitTimeScript(),
                   new MultiChannelSpguScript(),
                   new SelectorSemiconductorRelayScript())
        { }

        /// <summary>
        /// Copy constructor used by Clone; the base class decides how the parts are copied.
        /// </summary>
        protected IvListSweepScriptFunction(IvListSweepScriptFunction x)
            : base(x)
        { }

        /// <summary>
        /// Explicit interface members return the same instances as the typed properties, only under
        /// the interface type.
        /// </summary>
        IMultiChannelPortScript IIvListSweepScriptFunction.Port
        {
            get { return Port; }
        }

        /// <summary>
        /// The new modifier hides the base property; the cast holds because the constructor
        /// supplied a MultiChannelPortScript.
        /// </summary>
        public new MultiChannelPortScript Port
        {
            get { return (MultiChannelPortScript)base.Port; }
        }

        IIvListSweepSourceScript IIvListSweepScriptFunction.Sweep
        {
            get { return Sweep; }
        }

        public new IvListSweepSourceScript Sweep
        {
            get { return (IvListSweepSourceScript)base.Sweep; }
        }

        IMultiChannelBiasScript IIvListSweepScriptFunction.Bias
        {
            get { return Bias; }
        }

        public new MultiChannelBiasScript Bias
        {
            get { return (MultiChannelBiasScript)base.Bias; }
        }

        IMultiChannelIvPulseScript IIvListSweepScriptFunction.Pulse
        {
            get { return Pulse; }
        }

        public new MultiChannelIvPulseScript Pulse
        {
            get { return (MultiChannelIvPulseScript)base.Pulse; }
        }

        IIvListSweepMonitorScript IIvListSweepScriptFunction.Monitor
        {
            get { return Monitor; }
        }

        /// <summary>
        /// Callers reach the list-sweep monitor through this typed view, which exposes its
        /// translation-aware Unpack and indexed Pack.
        /// </summary>
        public new IvListSweepMonitorScript Monitor
        {
            get { return (IvListSweepMonitorScript)base.Monitor; }
        }

        IIvListSweepTimingScript IIvListSweepScriptFunction.Timing
        {
            get { return Timing; }
        }

        public new IvListSweepTimingScript Timing
        {
            get { return (IvListSweepTimingScript)base.Timing; }
        }

        IAdcScript IIvListSweepScriptFunction.Adc
        {
            get { return Adc; }
        }

        public new AdcScript Adc
        {
            get { return (AdcScript)base.Adc; }
        }

        IWaitTimeScript IIvListSweepScriptFunction.Wait
        {
            get { return Wait; }
        }

        public new WaitTimeScript Wait
        {
            get { return (WaitTimeScript)base.Wait; }
        }

        ISelectorSemiconductorRelayScript IIvListSweepScriptFunction.SelectorRelay
        {
            get { return SelectorRelay; }
        }

        public new SelectorSemiconductorRelayScript SelectorRelay
        {
            get { return (SelectorSemiconductorRelayScript)base.SelectorRelay; }
        }

        IMultiChannelSpguScript IIvListSweepScriptFunction.Spgu
        {
            get { return Spgu; }
        }

        public new MultiChannelSpguScript Spgu
        {
            get { return (MultiChannelSpguScript)base.Spgu; }
        }

        /// <summary>
        /// Constant true; this function always reports ADC commands as enabled.
        /// </summary>
        public Boolean AdcCommandEnable
        {
            get { return true; }
        }

        /// <summary>
        /// Returns a copy of the same type, so the typed properties still cast on the clone.
        /// </summary>
        public override Object Clone()
        {
            return new IvListSweepScriptFunction(this);
        }

        public void Inspect()
        {
        }

        public void Evaluate(IScriptContext context)
        {
            // Checked once here because the parts are called directly and would otherwise each
            // receive null.
            Throw.ForNull(context);

            // Parts are evaluated in this order; ADC comes before timing and selector relay before
            // SPGU, unlike Pack.
            Port.Evaluate(context);
            Sweep.Evaluate(context);
            Bias.Evaluate(context);
            Pulse.Evaluate(context);
            Monitor.Evaluate(context);
            Adc.Evaluate(context);
            Timing.Evaluate(context);
            Wait.Evaluate(context);
            SelectorRelay.Evaluate(context);
            Spgu.Evaluate(context);
        }

        public void Pack(IParameterPack package)
        {
            // Pack writes the parts in this order and Unpack reads them in the same order, with
            // timing before ADC and SPGU before selector relay.
            Port.Pack(package);
            Sweep.Pack(package);
            Bias.Pack(package);
            Pulse.Pack(package);
            Monitor.Pack(package);
            Timing.Pack(package);
            Adc.Pack(package);
            Wait.Pack(package);
            Spgu.Pack(package);
            SelectorRelay.Pack(package);
        }

        [Obsolete("Use Unpack(:IPackage, :IParameterTranslatorSet) instead")]
        public void Unpack(IParameterPack package)
        {
            // Forwards with a fresh translation set and the default translator set.
            Unpack(package, new TranslationSet(), new DefaultParameterTranslatorSet());
        }

        public void Unpack(IParameterPack package, TranslationSet translations, IParameterTranslatorSet translators)
        {
            // Only port and monitor receive the translations and translators; the remaining parts
            // read the pack directly.
            Port.Unpack(package, translations, translators);
            Sweep.Unpack(package);
            Bias.Unpack(package);
            Pulse.Unpack(package);
            // Monitor is unpacked after port, using the same translation set.
            Monitor.Unpack(package, translations, translators);
            Timing.Unpack(package);
            Adc.Unpack(package);
            Wait.Unpack(package);
            Spgu.Unpack(package);
            SelectorRelay.Unpack(package);
        }

        private static IvListSweepScriptFunction FabricateMinimum(ISetupContext context)
        {
            // Descriptors of the SMUs in the configuration map, indexed from zero; at most the
            // first three are used below.
            var descriptors = context.Configuration.Map.GetSmuDescriptors();

            var sweepFunction = new IvListSweepScriptFunction(context);

            // Walks indices 2 then 1, so only SMUs that exist get a port and a bias; with two SMUs
            // only index 1 is used.
            for (int i = 2; i >= 1; i--)
            {
                if (i < descriptors.Count)
                {
                    // Inserting at the front while walking downward leaves the port sequence as
                    // [d1, d2], and the later insert of d0 makes it [d0, d1, d2].
                    sweepFunction.Port.Sequence.Insert(0, descriptors[i]);
                    // The bias sequence receives d2 then d1; a new bias is switched to its voltage
                    // form only when Add returns an SmuIvBiasSetup.
                    var bias = sweepFunction.Bias.Sequence.Add(descriptors[i]) as SmuIvBiasSetup;

                    if (bias != null)
                    {
                        // Selects the voltage bias as the active bias.
                        bias.Bias = bias.VBias;
                    }
                }
            }

            // The first SMU becomes both the first port and the primary sweep channel.
            if (descriptors.Count > 0)
            {
                sweepFunction.Port.Sequence.Insert(0, descriptors[0]);
                var primarySweep = sweepFunction.Sweep.Primary.Sequence.Add(descriptors[0]);

                // Selects voltage sweep and binds that sweep to the same SMU as the first port.
                primarySweep.Sweep = primarySweep.VSweep;
                primarySweep.VSweep.SmuDscr = descriptors[0];
            }

            // With no SMUs configured, a virtual SMU numbered 1 is used instead, so the function
            // still has one port and a primary sweep.
            if (descriptors.Count == 0)
            {
                var terminal    = SmuDescriptor.CreateVirtual(1);

                sweepFunction.Port.Sequence.Insert(0, terminal);
                var primarySweep = sweepFunction.Sweep.Primary.Sequence.Add(terminal);
                primarySweep.Sweep = primarySweep.VSweep;
                primarySweep.VSweep.SmuDscr = terminal;
            }

            // Example: with five SMUs the ports are d0, d1, d2; d0 sweeps by voltage, d1 and d2
            // hold voltage biases, and d3 and d4 are unused.
            return sweepFunction;
        }
    }
}
