/*
 * Runs evaluation, packing and unpacking over each pulse channel in its sequence, which starts as
 * an SmuIvPulseChannelScriptSequence. Evaluate skips entries that are not IScript, and Pack and
 * Unpack skip entries that are not IPackableItem. Each channel uses its position as the parameter
 * index in both Pack and Unpack, so a package only fits a sequence with the same order of
 * channels.
 */
using System;
using IParameterPack = Agilent.B1500.Transport.IParameterPack;
using MultiChannelIvPulseSetup = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.MultiChannelIvPulseSetup;
using NullSetupContext = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.NullSetupContext;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    /// <summary>
    /// Holds the pulse channels as a sequence of SmuIvPulseChannelScript, each packed under the
    /// "Measurement.Pulse.*" keys indexed by position.
    /// </summary>
    public class MultiChannelIvPulseScript : MultiChannelIvPulseSetup,
                                             PrimitiveTest.ServiceInterface.IMultiChannelIvPulseScript
    {
        public MultiChannelIvPulseScript()
            : base(new NullSetupContext(), new SmuIvPulseChannelScriptSequence())
        {}

        protected MultiChannelIvPulseScript(MultiChannelIvPulseScript x)
            : base(x)
        {}

        public override Object Clone()
        {
            // The copy constructor hands x to the base setup, which decides how the channel
            // sequence is copied.
            return new MultiChannelIvPulseScript(this);
        }

        public void Evaluate(IScriptContext context)
        {
            Throw.ForNull(context);

            // Channels are evaluated in order, so an exception from one stops the channels after
            // it.
            for (int i = 0; i < Sequence.Count; i++)
            {
                var channel = Sequence[i] as IScript;
                if (channel != null)
                {
                    channel.Evaluate(context);
                }
            }
        }

        public void Pack(IParameterPack package)
        {
            for (int i = 0; i < Sequence.Count; i++)
            {
                var channel = Sequence[i] as IPackableItem;
                if (channel != null)
                {
                    // The channel at position 1, for example, writes its entries at index 1, and
                    // Unpack reads that same index back into position 1.
                    channel.Pack(package, i);
                }
            }
        }

        public void Unpack(IParameterPack package)
        {
            // Each channel reads the entries at its own position; a channel with no entries there
            // keeps its settings.
            for (int i = 0; i < Sequence.Count; i++)
            {
                var channel = Sequence[i] as IPackableItem;
                if (channel != null)
                {
                    // Index i matches the one Pack used for the same position.
                    channel.Unpack(package, i);
                }
            }
        }
    }
}
