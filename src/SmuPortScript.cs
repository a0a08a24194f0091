using System;
using System.Xml.Serialization;

using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using Agilent.B1500.Test.Methods;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;
using Agilent.B1500.Nls;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    public class SmuPortScript :
        SmuPortSetup,
        ISmuPortScript
    {
        /// <summary>
        /// Non-null only while the unit is unresolved text; null means SmuDscr is authoritative.
        /// </summary>
        private string smuDscrScript; // field smuDscr in script definition

        public override Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface.SmuDescriptor SmuDscr
        {
            get
            {
                return base.SmuDscr;
            }
            set
            {
                base.SmuDscr = value;
                // Clearing is needed because Pack prefers the text whenever it is non-null, so
                // stale text would hide a newly assigned descriptor.
                this.smuDscrScript = null;
            }
        }

        public string SmuDscrScript
        {
            get
            {
                return this.smuDscrScript;
            }
            set
            {
                // Null, empty or whitespace-only input clears the text but leaves SmuDscr
                // unchanged. Any other input is trimmed before parsing and before being stored.
                if (value == null || (value = value.Trim()).Length == 0)
                {
                    this.smuDscrScript = null;
                    return;
                }

                // A successful parse goes through the SmuDscr setter, which also clears the text.
                // Only ArgumentException causes the trimmed text to be kept as a script; any other
                // exception propagates.
                try { this.SmuDscr = SmuDescriptor.Parse(value); }
                catch (ArgumentException) { this.smuDscrScript = value; } // presumably script
            }
        }

        // definition of IChannelUnitPortScript
        public string OutputVoltageComparisonScript { get { return null; } set { } }

        public SmuPortScript() : this(new NullSetupContext(), SmuDescriptor.CreateVirtual()) { }

        public SmuPortScript(ISetupContext context, SmuDescriptor smuDscr) : base(context, smuDscr)
        {
            this.smuDscrScript = null;
        }

        /// <summary>
        /// The copy keeps the unresolved text as well, so a clone can be evaluated separately.
        /// </summary>
        protected SmuPortScript(SmuPortScript x) : base(x)
        {
            this.smuDscrScript = x.smuDscrScript;
        }

        public override object Clone()
        {
            return new SmuPortScript(this);
        }

        public void Evaluate(IScriptContext context)
        {
            Throw.ForNull(context);
            EvaluateSmuDscrScript(context);
        }

        public void Pack(Agilent.B1500.Transport.IParameterPack package, int index)
        {
            // The unit is written as the script text when present and otherwise as the
            // descriptor's string. The other four values are written through ToString.
            Throw.ForNull(package);

            package.AddParameter("Measurement.Port.Unit", index, this.SmuDscrScript == null ? this.SmuDscr.ToString() : this.SmuDscrScript );
            package.AddParameter("Measurement.Port.SeriesResistor", index, this.SeriesResistor.ToString());
            package.AddParameter("Measurement.Port.Filter", index, this.Filter.ToString());
            package.AddParameter("Measurement.Port.LowState", index, this.LowState.ToString());
            package.AddParameter("Measurement.Port.HighCapacitance", index, this.HighCap.ToString());
        }

        /// <summary>
        /// Both obsolete overloads pass an empty TranslationSet, and this one also passes
        /// DefaultParameterTranslatorSet, to the full overload.
        /// </summary>
        [Obsolete("Use Unpack(:IPackage, :int, :TranslationSet, :IParameterTranslatorSet) instead")]
        public void Unpack(Agilent.B1500.Transport.IParameterPack package, int index)
        {
            this.Unpack(package, index, new Agilent.B1500.Transport.TranslationSet(), new DefaultParameterTranslatorSet());
        }

        [Obsolete("Use Unpack(:IPackage, :int, :TranslationSet, :IParameterTranslatorSet) instead")]
        public void Unpack(Agilent.B1500.Transport.IParameterPack package, int index, Agilent.B1500.Transport.TranslationSet translations)
        {
            this.Unpack(package, index, translations, new DefaultParameterTranslatorSet());
        }

        public void Unpack(Agilent.B1500.Transport.IParameterPack package, int index, Agilent.B1500.Transport.TranslationSet translations, IParameterTranslatorSet translators)
        {
            Throw.ForNull(package);

            // Every parameter is optional; one that is absent for this index leaves its property
            // as it was.
            Agilent.B1500.Transport.Parameter item;

            // unit
            if (null != (item = package.Parameters["Measurement.Port.Unit", index]))
            {
                string str = null;
                item.GetValue(ref str);

                try
                {
                    // The raw string is translated first by translators.Unit and then by the entry
                    // for "Measurement.Port.Unit" in translations, and only then parsed. On an
                    // ArgumentException, the untranslated raw string is stored as script text.
                    this.SmuDscr = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface.SmuDescriptor.Parse(
                        translations["Measurement.Port.Unit"].Translate(translators.Unit.Translate(str).ToString()));
                }
                catch (ArgumentException)
                {
                    this.SmuDscrScript = str; // presumably script
                }
            }

            // series resistor
            if (null != (item = package.Parameters["Measurement.Port.SeriesResistor", index]))
            {
                string str = null;
                item.GetValue(ref str);

                // A string not found in the resistor set leaves SeriesResistor unchanged instead
                // of failing.
                IDescriptor descriptor = Agilent.B1500.Instrumentation.Models.Spa.Primitives.Resistor.FindInSet(str);
                if (descriptor != null)
                {
                    this.SeriesResistor = descriptor;
                }
            }

            // filter
            if (null != (item = package.Parameters["Measurement.Port.Filter", index]))
            {
                string str = null;
                item.GetValue(ref str);

                // Filter and HighCap are both looked up in the Switch set, while LowState uses the
                // LowStateSwitch set.
                IDescriptor descriptor = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.Switch.FindInSet(str);
                if (descriptor != null)
                {
                    this.Filter = descriptor;
                }
            }

            // low state switch
            if (null != (item = package.Parameters["Measurement.Port.LowState", index]))
            {
                string str = null;
                item.GetValue(ref str);

                IDescriptor descriptor = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.LowStateSwitch.FindInSet(str);
                if (descriptor != null)
                {
                    this.LowState = descriptor;
                }
            }

            // high capacitance switch
            if (null != (item = package.Parameters["Measurement.Port.HighCapacitance", index]))
            {
                string str = null;
                item.GetValue(ref str);

                IDescriptor descriptor = Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics.Switch.FindInSet(str);
                if (descriptor != null)
                {
                    this.HighCap = descriptor;
                }
            }
        }

        private void EvaluateSmuDscrScript(IScriptContext context)
        {
            // With no pending text, the current descriptor is kept as it is.
            if (this.smuDscrScript == null)
            {
                return;
            }

            // The old descriptor is kept so that its IName and VName can be copied onto the
            // evaluated one.
            SmuDescriptor smuDscrBak = base.SmuDscr;

            try
            {
                // Writing base.SmuDscr bypasses the overriding setter, so smuDscrScript is not
                // cleared and later evaluations can resolve the same text again.
                base.SmuDscr = (SmuDescriptor)context.EvaluateAsDescriptor(this.smuDscrScript);
                base.SmuDscr.IName = smuDscrBak.IName;
                base.SmuDscr.VName = smuDscrBak.VName;
            }
            catch (NonDescriptorScriptException)
            { // presumably not a script of descriptor
                // Both failure kinds become NonSmuDescriptorScriptException carrying the script
                // text. The result is assigned only after a successful cast, so the cast case
                // leaves the old descriptor in place.
                throw new NonSmuDescriptorScriptException(this.smuDscrScript);
            }
            catch (InvalidCastException)
            { // presumably not a script of SmuDescriptor
                throw new NonSmuDescriptorScriptException(this.smuDscrScript);
            }
        }
    }
}
