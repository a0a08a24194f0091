/*
 * Keeps the channel 1 and channel 3 settings of a semiconductor relay selector, each as either a
 * fixed descriptor or a script string. Assigning a descriptor through the public Channel1 or
 * Channel3 property discards that channel's script. Evaluate resolves each script against
 * SemiconductorRelayState.Set and writes the result through the base property, so the script
 * survives for later runs. Pack writes either the script text or the descriptor's string form
 * under a fixed key per channel. Unpack reverses this: text that matches a known relay state
 * becomes the descriptor, and any other text is kept as a script.
 */
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Agilent.B1500.Transport;
using Agilent.B1500.DataModels;
using System;
using Agilent.B1500.Instrumentation.Models.Spa.Functions;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    public class SelectorSemiconductorRelayScript
        : SelectorSemiconductorRelaySetupStub, ISelectorSemiconductorRelayScript, IScript, IPackable
    {
        #region 構築/破棄

        /// <summary>
        /// Both channels start without a script, so Pack writes their descriptor text.
        /// </summary>
        public SelectorSemiconductorRelayScript() : base(new NullSetupContext())
        {
            ch1Script = null;
            ch3Script = null;
        }

        /// <summary>
        /// The script strings are copied; the base constructor copies the descriptors.
        /// </summary>
        public SelectorSemiconductorRelayScript(SelectorSemiconductorRelayScript x) : base(x)
        {
            ch1Script = x.ch1Script;
            ch3Script = x.ch3Script;
        }

        #endregion

        #region プロパティ

        private string ch1Script;
        public override IDescriptor Channel1
        {
            get { return base.Channel1; }
            // A fixed choice overrides any earlier script. Evaluate writes through base.Channel1
            // so that it does not clear the script.
            set
            {
                base.Channel1 = value;
                ch1Script = null;
            }
        }
        /// <summary>
        /// There is no validation here; any text is stored as a script, and null turns scripting
        /// off for channel 1.
        /// </summary>
        public string Channel1Script
        {
            get { return ch1Script; }
            set { ch1Script = value; }
        }

        private string ch3Script;
        public override IDescriptor Channel3
        {
            get { return base.Channel3; }
            set
            {
                base.Channel3 = value;
                ch3Script = null;
            }
        }
        public string Channel3Script
        {
            get { return ch3Script; }
            set { ch3Script = value; }
        }

        #endregion

        #region ICloneable メンバ
        public override object Clone()
        {
            return new SelectorSemiconductorRelayScript(this);
        }
        #endregion

        #region IScript メンバ

        /// <summary>
        /// Throws on a null context even when the selector is disabled.
        /// </summary>
        public void Evaluate(IScriptContext context)
        {
            Throw.ForNull(context);

            // When the selector is disabled, both channels keep their last descriptors.
            if (!Enabled)
                return;

            // Channel 1 runs first; if it throws, channel 3 is not evaluated.
            EvaluateChannel1Script(context);
            EvaluateChannel3Script(context);
        }

        #endregion

        #region IPackableItem メンバ

        public void Pack(IParameterPack package)
        {
            Throw.ForNull(package);

            // A script takes precedence. Otherwise the descriptor's ToString text is written,
            // which Unpack matches against the relay state set.
            if (Channel1Script != null)
            {
                package.AddParameter("Measurement.Ag16440ASelector.SemiconductorRelay.Channel1", 0,
                    Channel1Script);
            }
            else
            {
                package.AddParameter("Measurement.Ag16440ASelector.SemiconductorRelay.Channel1", 0,
                    Channel1.ToString());
            }

            if (Channel3Script != null)
            {
                package.AddParameter("Measurement.Ag16440ASelector.SemiconductorRelay.Channel3", 0,
                    Channel3Script);
            }
            else
            {
                package.AddParameter("Measurement.Ag16440ASelector.SemiconductorRelay.Channel3", 0,
                    Channel3.ToString());
            }
        }

        public void Unpack(IParameterPack package)
        {
            Throw.ForNull(package);

            Parameter p;
            string value;
            IDescriptor desc;

            // A missing key leaves that channel unchanged.
            p = package.Parameters["Measurement.Ag16440ASelector.SemiconductorRelay.Channel1"];
            if (p != null)
            {
                // Reset before the read so the value from one channel does not carry over to the
                // next.
                value = null;
                p.GetValue(ref value);
                // A recognised state goes through the Channel1 setter, which also drops any
                // script.
                desc = SemiconductorRelayState.FindInSet(value);
                if (desc != null)
                {
                    Channel1 = desc;
                }
                else
                {
                    // Only the script is stored; Channel1 keeps its previous descriptor until
                    // Evaluate resolves the text.
                    Channel1Script = value;
                }
            }

            p = package.Parameters["Measurement.Ag16440ASelector.SemiconductorRelay.Channel3"];
            if (p != null)
            {
                value = null;
                p.GetValue(ref value);
                desc = SemiconductorRelayState.FindInSet(value);
                if (desc != null)
                {
                    Channel3 = desc;
                }
                else
                {
                    Channel3Script = value;
                }
            }
        }

        #endregion

        #region その他のメソッド

        private void EvaluateChannel1Script(IScriptContext context)
        {
            if (ch1Script == null)
                return;

            try
            {
                // The script must yield a string that names a member of
                // SemiconductorRelayState.Set. A NonStringScriptException passes through
                // unchanged.
                base.Channel1 = DescriptorResolver.Resolve(
                    context.EvaluateAsString(ch1Script),
                    SemiconductorRelayState.Set);
            }
            catch (NonStringScriptException)
            {
                throw;
            }
            catch (UnresolvedDescriptorException ex)
            {
                // An unresolved name becomes a selector-specific error that carries the channel
                // label, the offending value and the allowed set.
                throw new SelectorSemiconductorRelayOutOfOptionsException(
                    "CH 1", ex.Value, SemiconductorRelayState.Set);
            }
        }

        private void EvaluateChannel3Script(IScriptContext context)
        {
            if (ch3Script == null)
                return;

            try
            {
                // Same rules as channel 1; the result is written through base so ch3Script is
                // kept.
                base.Channel3 = DescriptorResolver.Resolve(
                    context.EvaluateAsString(ch3Script),
                    SemiconductorRelayState.Set);
            }
            catch (NonStringScriptException)
            {
                throw;
            }
            catch (UnresolvedDescriptorException ex)
            {
                // Reported with the label "CH 3" so the caller can tell which channel failed.
                throw new SelectorSemiconductorRelayOutOfOptionsException(
                    "CH 3", ex.Value, SemiconductorRelayState.Set);
            }
        }

        #endregion
    }
}
