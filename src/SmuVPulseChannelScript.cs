/*
 * Adds script support to a voltage pulse channel: base, peak and compliance can each hold a script
 * string that takes the place of the number kept in SmuVPulseChannelSetup. Setting a number
 * through the overridden properties clears that field's script, while the evaluate helpers write
 * through base so the script stays. Evaluate and EvaluateForSingle run the same three helpers in
 * the same order. Pack and Unpack move the three fields to and from an IParameterPack under the
 * Measurement.Pulse keys at the index the caller gives, as script text when a script is set and as
 * the number otherwise.
 */
using System;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;
using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Agilent.B1500.Test.Methods;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    /// <summary>
    /// Voltage pulse channel whose base, peak and compliance can each be a fixed value or a
    /// numeric script.
    /// </summary>
    public class SmuVPulseChannelScript
        : SmuVPulseChannelSetup, ISmuVPulseChannelScript, IScript, IPackableItem
    {
        #region 構築/破棄

        public SmuVPulseChannelScript()
        {
            // With no scripts set, Pack sends the numbers held by SmuVPulseChannelSetup.
            baseScript = null;
            peakScript = null;
            complianceScript = null;
        }

        protected SmuVPulseChannelScript(SmuVPulseChannelScript x) : base(x)
        {
            // Strings are immutable, so sharing the script references between the copy and the
            // original is enough.
            baseScript = x.baseScript;
            peakScript = x.peakScript;
            complianceScript = x.complianceScript;
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// A null script means the base number is used; a non-null script replaces that number in
        /// Pack and is turned into a number by Evaluate.
        /// </summary>
        private string baseScript;
        public override IQualifiedDouble Base
        {
            get { return base.Base; }
            // Clearing the script lets a number set later win over an earlier script.
            set { base.Base = value; baseScript = null; }
        }
        public string BaseScript
        {
            get { return baseScript; }
            // Setting a script leaves base.Base unchanged until Evaluate overwrites it.
            set { baseScript = value; }
        }

        private string peakScript;
        public override IQualifiedDouble Peak
        {
            get { return base.Peak; }
            set { base.Peak = value; peakScript = null; }
        }
        public string PeakScript
        {
            get { return peakScript; }
            set { peakScript = value; }
        }

        private string complianceScript;
        public override IQualifiedDouble Compliance
        {
            get { return base.Compliance; }
            set { base.Compliance = value; complianceScript = null; }
        }
        public string ComplianceScript
        {
            get { return complianceScript; }
            set { complianceScript = value; }
        }

        #endregion

        #region ICloneable メンバ
        public override object Clone()
        {
            return new SmuVPulseChannelScript(this);
        }
        #endregion

        #region IScript メンバ

        public void Evaluate(IScriptContext context)
        {
            Throw.ForNull(context);

            // A failed script stops the run; values already set stay as they are.
            EvaluateBaseScript(context);
            // Peak runs after Base, so a Base script that throws leaves Peak and Compliance
            // unevaluated.
            EvaluatePeakScript(context);
            EvaluateComplianceScript(context);
        }

        /// <summary>
        /// Resolves the same scripts as Evaluate.
        /// </summary>
        public void EvaluateForSingle(IScriptContext context)
        {
            // Follows the same order as Evaluate: base, then peak, then compliance.
            Throw.ForNull(context);

            EvaluateBaseScript(context);
            EvaluatePeakScript(context);
            EvaluateComplianceScript(context);
        }

        #endregion

        #region IPackableItem メンバ

        /// <summary>
        /// The index lets callers place entries at different slots under the same three keys;
        /// SmuVPulseScript always passes 0.
        /// </summary>
        public void Pack(IParameterPack package, int index)
        {
            Throw.ForNull(package);

            // Each key gets exactly one entry at this index: the script text when one is set, or
            // else the number.
            if (BaseScript != null)
            {
                package.AddParameter(
                    "Measurement.Pulse.Base",
                    index, BaseScript);
            }
            else
            {
                package.AddParameter(
                    "Measurement.Pulse.Base",
                    index, Base.Value);
            }

            if (PeakScript != null)
            {
                package.AddParameter(
                    "Measurement.Pulse.Peak",
                    index, PeakScript);
            }
            else
            {
                package.AddParameter(
                    "Measurement.Pulse.Peak",
                    index, Peak.Value);
            }

            if (ComplianceScript != null)
            {
                package.AddParameter(
                    "Measurement.Pulse.Compliance",
                    index, ComplianceScript);
            }
            else
            {
                package.AddParameter(
                    "Measurement.Pulse.Compliance",
                    index, Compliance.Value);
            }
        }

        /// <summary>
        /// A key absent at this index leaves that field as it was.
        /// </summary>
        public void Unpack(IParameterPack package, int index)
        {
            Throw.ForNull(package);

            Parameter p;
            string stringValue;
            double dblValue;

            p = package.Parameters[
                "Measurement.Pulse.Base", index];
            if (p != null)
            {
                stringValue = null;
                // A non-null string is taken as a script entry; only otherwise is the number read.
                p.GetValue(ref stringValue);

                if (stringValue != null)
                {
                    BaseScript = stringValue;
                }
                else
                {
                    // The value starts as the current number, so if GetValue leaves it unchanged,
                    // the base keeps its value: for example, 0.5 stays 0.5. It is rewrapped as a
                    // FullScaleQualifiedDouble.
                    dblValue = Base.Value;
                    p.GetValue(ref dblValue);
                    // Going through the Base setter also clears baseScript, so a number read from
                    // the package replaces any script held before.
                    Base = new FullScaleQualifiedDouble(dblValue);
                }
            }

            p = package.Parameters[
                "Measurement.Pulse.Peak", index];
            if (p != null)
            {
                stringValue = null;
                p.GetValue(ref stringValue);

                if (stringValue != null)
                {
                    PeakScript = stringValue;
                }
                else
                {
                    dblValue = Peak.Value;
                    p.GetValue(ref dblValue);
                    Peak = new FullScaleQualifiedDouble(dblValue);
                }
            }

            p = package.Parameters[
                "Measurement.Pulse.Compliance", index];
            if (p != null)
            {
                stringValue = null;
                p.GetValue(ref stringValue);

                if (stringValue != null)
                {
                    ComplianceScript = stringValue;
                }
                else
                {
                    dblValue = Compliance.Value;
                    p.GetValue(ref dblValue);
                    Compliance = new FullScaleQualifiedDouble(dblValue);
                }
            }
        }

        #endregion

        #region その他のメソッド

        private void EvaluateBaseScript(IScriptContext context)
        {
            if (baseScript == null)
                return;

            try
            {
                // Assigning base.Base skips the override's setter, so the script survives its own
                // evaluation and can be run again.
                base.Base = context.EvaluateAsNumeric(baseScript);
            }
            catch (NonNumericScriptException)
            {
                throw;
            }
        }

        private void EvaluatePeakScript(IScriptContext context)
        {
            if (peakScript == null)
                return;

            try
            {
                // Assigning base.Peak keeps peakScript, in the same way as the Base helper.
                base.Peak = context.EvaluateAsNumeric(peakScript);
            }
            catch (NonNumericScriptException)
            {
                throw;
            }
        }

        private void EvaluateComplianceScript(IScriptContext context)
        {
            if (complianceScript == null)
                return;

            try
            {
                // Assigning base.Compliance keeps complianceScript, so a later Pack still sends
                // the script text rather than the evaluated number.
                base.Compliance = context.EvaluateAsNumeric(complianceScript);
            }
            catch (NonNumericScriptException)
            {
                throw;
            }
        }

        #endregion
    }

}
