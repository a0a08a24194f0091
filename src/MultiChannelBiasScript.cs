/*
 * Runs evaluation, packing and unpacking over each bias in its sequence, which starts as an
 * SmuIvBiasScriptSequence. Evaluate skips entries that are not IScript, and Pack and Unpack skip
 * entries that are not IPackableItem. Each bias is packed and unpacked with its position as the
 * parameter index, so the order of the sequence has to be the same on both sides.
 */
using System;
using IParameterPack = Agilent.B1500.Transport.IParameterPack;
using MultiChannelBiasSetup = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.MultiChannelBiasSetup;
using NullSetupContext = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.NullSetupContext;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    /// <summary>
    /// Holds the biases as a sequence of SmuIvBiasScript, each packed under the
    /// "Measurement.Bias.*" keys indexed by position.
    /// </summary>
    public class MultiChannelBiasScript : MultiChannelBiasSetup,
                                          PrimitiveTest.ServiceInterface.IMultiChannelBiasScript
    {
        public MultiChannelBiasScript()
            : base(new NullSetupContext(), new SmuIvBiasScriptSequence())
        {}

        protected MultiChannelBiasScript(MultiChannelBiasScript x)
            : base(x)
        {}

        public override Object Clone()
        {
            // The copy constructor hands x to the base setup, which decides how the sequence is
            // copied.
            return new MultiChannelBiasScript(this);
        }

        public void Evaluate(IScriptContext context)
        {
            Throw.ForNull(context);

            // Biases are evaluated in sequence order, so one that throws stops the biases after
            // it.
            for (int i = 0; i < Sequence.Count; i++)
            {
                var bias = Sequence[i] as IScript;
                if (bias != null)
                {
                    bias.Evaluate(context);
                }
            }
        }

        public void Pack(IParameterPack package)
        {
            for (int i = 0; i < Sequence.Count; i++)
            {
                var bias = Sequence[i] as IPackableItem;
                if (bias != null)
                {
                    // The bias at position 2, for example, writes its entries at index 2.
                    bias.Pack(package, i);
                }
            }
        }

        public void Unpack(IParameterPack package)
        {
            // Each bias reads the entries at its own position; a bias with no entries there keeps
            // its settings.
            for (int i = 0; i < Sequence.Count; i++)
            {
                var bias = Sequence[i] as IPackableItem;
                if (bias != null)
                {
                    // An entry that was skipped at Pack because it was not IPackableItem is
                    // skipped here in the same way.
                    bias.Unpack(package, i);
                }
            }
        }
    }
}
