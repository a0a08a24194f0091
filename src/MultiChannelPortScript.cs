using System;
using IParameterPack = Agilent.B1500.Transport.IParameterPack;
using IParameterTranslatorSet = Agilent.B1500.Instrumentation.Models.Spa.Primitives.IParameterTranslatorSet;
using TranslationSet = Agilent.B1500.Transport.TranslationSet;
using MultiChannelPortSetup = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.MultiChannelPortSetup;
using NullSetupContext = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.NullSetupContext;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    /// <summary>
    /// Holds the ports as scripts made by SmuPortScriptProvider, each packed under the
    /// "Measurement.Port.*" keys indexed by position.
    /// </summary>
    public class MultiChannelPortScript : MultiChannelPortSetup,
                                          PrimitiveTest.ServiceInterface.IMultiChannelPortScript
    {
        public MultiChannelPortScript()
            : base(new NullSetupContext(), new SmuPortScriptProvider())
        {}

        protected MultiChannelPortScript(MultiChannelPortScript x)
            : base(x)
        {}

        public override Object Clone()
        {
            return new MultiChannelPortScript(this);
        }

        public void Evaluate(IScriptContext context)
        {
            Throw.ForNull(context);

            // Entries that are not SmuPortScript are skipped without evaluating them.
            for (int i = 0; i < Sequence.Count; i++)
            {
                var port = Sequence[i] as SmuPortScript;
                if (port != null)
                {
                    port.Evaluate(context);
                }
            }
        }

        public void Pack(IParameterPack package)
        {
            for (int i = 0; i < Sequence.Count; i++)
            {
                var port = Sequence[i] as SmuPortScript;
                if (port != null)
                {
                    port.Pack(package, i);
                }
            }
        }

        public void Unpack(IParameterPack package, TranslationSet translations, IParameterTranslatorSet translators)
        {
            // Each port reads the entries at its own position; a port with no entries there keeps
            // its settings.
            for (int i = 0; i < Sequence.Count; i++)
            {
                var port = Sequence[i] as SmuPortScript;
                if (port != null)
                {
                    port.Unpack(package, i, translations, translators);
                }
            }
        }
    }
}
