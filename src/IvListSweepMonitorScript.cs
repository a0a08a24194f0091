/*
 * Holds an ordered sequence of per-SMU monitor setups and carries it to and from a flat parameter
 * pack. Pack writes one "Measurement.Monitor.Unit" entry per monitor, keyed by its sequence
 * position, followed by that monitor's own parameters at the same index. Unpack reads those
 * entries back, turns each into an SMU descriptor, and moves the matching existing monitor to its
 * packed index before it unpacks its own parameters; it never creates monitors the sequence lacks.
 * Evaluate passes the context to every item that is a script.
 */
using System;
using Math = System.Math;
using String = System.String;
using IMonitorScriptSequence = Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface.IMonitorScriptSequence;
using IParameterPack = Agilent.B1500.Transport.IParameterPack;
using IParameterTranslatorSet = Agilent.B1500.Instrumentation.Models.Spa.Primitives.IParameterTranslatorSet;
using TranslationSet = Agilent.B1500.Transport.TranslationSet;
using SmuDescriptor = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface.SmuDescriptor;
using ResourceDescriptor = Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface.ResourceDescriptor;
using IvListSweepMonitorSetup = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.IvListSweepMonitorSetup;
using NullSetupContext = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.NullSetupContext;
using DefaultParameterTranslatorSet = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.DefaultParameterTranslatorSet;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    public class IvListSweepMonitorScript : IvListSweepMonitorSetup,
                                            PrimitiveTest.ServiceInterface.IIvListSweepMonitorScript
    {
        public IvListSweepMonitorScript()
            : base(new NullSetupContext(), new MonitorScriptSequence())
        {}

        protected IvListSweepMonitorScript(IvListSweepMonitorScript x)
            : base(x)
        {}

        IMonitorScriptSequence PrimitiveTest.ServiceInterface.IMultiChannelSmuMonitorScript.Sequence
        {
            // Casts the inherited sequence, which the public constructor creates as a
            // MonitorScriptSequence.
            get { return (IMonitorScriptSequence)Sequence; }
        }

        public override Object Clone()
        {
            return new IvListSweepMonitorScript(this);
        }

        public void Evaluate(IScriptContext context)
        {
            Throw.ForNull(context);

            for (int i = 0; i < Sequence.Count; i++)
            {
                // Items that are not scripts are skipped rather than rejected.
                var setup = Sequence[i] as IScript;
                if (setup != null)
                {
                    setup.Evaluate(context);
                }
            }
        }

        public void Pack(IParameterPack package)
        {
            for (int i = 0; i < Sequence.Count; i++)
            {
                var monitor = Sequence[i] as SmuIvMonitorScript;

                // The unit entry for position i is written before the monitor's own parameters at
                // i; items that are not monitors leave a gap in the indices.
                if (monitor != null)
                {
                    package.AddParameter("Measurement.Monitor.Unit", i, monitor.SmuDscr.ToString());
                    monitor.Pack(package, i);
                }
            }
        }

        [Obsolete("Use Unpack(:IPackage, :IParameterTranslatorSet) instead")]
        public void Unpack(IParameterPack package)
        {
            Unpack(package, new TranslationSet(), new DefaultParameterTranslatorSet());
        }

        public void Unpack(IParameterPack package, TranslationSet translations, IParameterTranslatorSet translators)
        {
            var indices = package.Parameters.IndicesOf("Measurement.Monitor.Unit");
            // Caps the work at the sequence length, so surplus unit entries in the pack are
            // ignored.
            var count = Math.Min(indices.Length, Sequence.Count);

            for (int i = 0; i < count; i++)
            {
                var parameter = package.Parameters[indices[i]];

                // Also drops entries whose own index points past the end of the sequence.
                if (parameter.Index < Sequence.Count)
                {
                    String temp = null;
                    parameter.GetValue(ref temp);

                    SmuDescriptor descriptorOfThisMonitor = null;
                    // The packed unit text goes through the monitor-unit translation before it is
                    // parsed.
                    var translation = translations["Measurement.Monitor.Unit"].Translate(temp);

                    try
                    {
                        // Text that is not a real SMU descriptor makes Parse throw
                        // ArgumentException, and the value is then taken as a virtual SMU instead.
                        descriptorOfThisMonitor = SmuDescriptor.Parse(translation);
                    }
                    catch (ArgumentException)
                    {
                        descriptorOfThisMonitor = SmuDescriptor.CreateVirtual(translation);
                    }

                    // Lookup is by descriptor; a unit with no matching monitor is skipped without
                    // error.
                    var index = Sequence.IndexOf(descriptorOfThisMonitor);
                    if (index >= 0)
                    {
                        // Entries are handled in order, so each move sees the earlier ones: with
                        // monitors [A, B] and a pack giving B at 0 and A at 1, B moves to 0 and A
                        // is then already at 1.
                        Sequence.Move(index, parameter.Index);
                        var script = Sequence[parameter.Index] as SmuIvMonitorScript;
                        script.Unpack(package, parameter.Index, translators);
                    }
                }
            }
        }
    }
}
