/*
 * Describes a current-bias source whose Base, Source and Compliance values can each be fixed
 * numbers or script strings. Base only takes part when Sampling is true: its script property, its
 * packing and its evaluation are all gated on that flag. Assigning a fixed value through a public
 * property clears the matching script. Evaluate computes scripts in the order base, source,
 * compliance and writes each result through the base property, so the scripts stay attached for
 * later runs. Pack and Unpack store each value under a "Measurement.Bias.*" key at the given
 * index, as either script text or a number.
 */
using System;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Agilent.B1500.Test.Methods;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    public class SmuIBiasScript
        : SmuIBiasSetup, ISmuIBiasScript, IScript, IPackableItem
    {
        #region 構築/破棄

        /// <summary>
        /// Relies on the base parameterless constructor, and starts with all three values fixed.
        /// </summary>
        public SmuIBiasScript()
        {
            baseScript = null;
            sourceScript = null;
            complianceScript = null;
        }

        /// <summary>
        /// Protected copy constructor for Clone. The script strings are copied here and the values
        /// in the base.
        /// </summary>
        protected SmuIBiasScript(SmuIBiasScript x) : base(x)
        {
            baseScript = x.baseScript;
            sourceScript = x.sourceScript;
            complianceScript = x.complianceScript;
        }

        #endregion

        #region プロパティ

        private string baseScript;
        public override IQualifiedDouble Base
        {
            get { return base.Base; }
            set
            {
                // A fixed Base replaces any earlier script.
                base.Base = value;
                baseScript = null;
            }
        }
        /// <summary>
        /// A script stored while Sampling was true stays in the field but is hidden while Sampling
        /// is false, and comes back if Sampling is set again.
        /// </summary>
        public string BaseScript
        {
            get { return Sampling ? baseScript : null; }
            set
            {
                // When Sampling is false, an assigned script is dropped silently, not stored.
                if (Sampling)
                {
                    baseScript = value;
                }
            }
        }

        private string sourceScript;
        public override IQualifiedDouble Source
        {
            get { return base.Source; }
            // Clears sourceScript so the fixed value is what gets packed.
            set { base.Source = value; sourceScript = null; }
        }
        public string SourceScript
        {
            get { return sourceScript; }
            set { sourceScript = value; }
        }

        private string complianceScript;
        public override IQualifiedDouble Compliance
        {
            get { return base.Compliance; }
            // Clears complianceScript so the fixed value is what gets packed.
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
            return new SmuIBiasScript(this);
        }
        #endregion

        #region IScript メンバ

        public void Evaluate(IScriptContext context)
        {
            // The order matters only for failures: if an earlier script throws, the later ones are
            // not evaluated.
            Throw.ForNull(context);

            EvaluateBaseScript(context);
            EvaluateSourceScript(context);
            EvaluateComplianceScript(context);
        }

        #endregion

        #region IPackableItem メンバ

        public void Pack(IParameterPack package, int index)
        {
            Throw.ForNull(package);

            // With Sampling false, no Base key is written at all, so a later Unpack leaves Base
            // unchanged.
            if (Sampling)
            {
                // Inside this branch the getter returns the stored baseScript, since Sampling is
                // true.
                if (BaseScript != null)
                {
                    package.AddParameter(
                        "Measurement.Bias.Base",
                            index, BaseScript);
                }
                else
                {
                    package.AddParameter(
                        "Measurement.Bias.Base",
                            index, Base.Value);
                }
            }

            // Source is always written, as script text when there is one and as the numeric value
            // otherwise.
            if (SourceScript != null)
            {
                package.AddParameter(
                    "Measurement.Bias.Source",
                    index, SourceScript);
            }
            else
            {
                package.AddParameter(
                    "Measurement.Bias.Source",
                    index, Source.Value);
            }

            if (ComplianceScript != null)
            {
                package.AddParameter(
                    "Measurement.Bias.Compliance",
                    index, ComplianceScript);
            }
            else
            {
                package.AddParameter(
                    "Measurement.Bias.Compliance",
                    index, Compliance.Value);
            }
        }

        /// <summary>
        /// Sampling must already be set as it was at packing time, because the Base key is read
        /// only when Sampling is true.
        /// </summary>
        public void Unpack(IParameterPack package, int index)
        {
            Throw.ForNull(package);
            
            Parameter p;
            string stringValue;
            double dblValue;

            if (Sampling)
            {
                p = package.Parameters[
                    "Measurement.Bias.Base", index];
                if (p != null)
                {
                    stringValue = null;
                    // The read is tried as a string first; a non-null result means a script was
                    // packed for this key.
                    p.GetValue(ref stringValue);

                    if (stringValue != null)
                    {
                        // Stores the script only; Base keeps its current value until Evaluate
                        // runs.
                        BaseScript = stringValue;
                    }
                    else
                    {
                        // Preloaded with the current value, so if GetValue leaves the ref
                        // untouched the value is unchanged.
                        dblValue = Base.Value;
                        p.GetValue(ref dblValue);
                        // Going through the Base setter also clears any script left from before.
                        Base = new FullScaleQualifiedDouble(dblValue);
                    }
                }
            }

            p = package.Parameters[
                "Measurement.Bias.Source", index];
            if (p != null)
            {
                stringValue = null;
                p.GetValue(ref stringValue);

                // A non-null string is taken as a Source script; otherwise the stored number
                // replaces Source.
                if (stringValue != null)
                {
                    SourceScript = stringValue;
                }
                else
                {
                    dblValue = Source.Value;
                    p.GetValue(ref dblValue);
                    Source = new FullScaleQualifiedDouble(dblValue);
                }
            }

            p = package.Parameters[
                "Measurement.Bias.Compliance", index];
            if (p != null)
            {
                stringValue = null;
                p.GetValue(ref stringValue);

                // Same rule for Compliance: text becomes the script and a number becomes the
                // value.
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
            // A script left from an earlier Sampling state is ignored while Sampling is false.
            if (!Sampling || baseScript == null)
                return;

            try
            {
                // Written through base to keep baseScript. A NonNumericScriptException or any
                // other exception reaches the caller.
                base.Base = context.EvaluateAsNumeric(baseScript);
            }
            catch (NonNumericScriptException)
            {
                throw;
            }
        }

        private void EvaluateSourceScript(IScriptContext context)
        {
            if (sourceScript == null)
                return;

            try
            {
                // Writing through base.Source keeps sourceScript for the next evaluation.
                base.Source = context.EvaluateAsNumeric(sourceScript);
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
                // Writing through base.Compliance keeps complianceScript for the next evaluation.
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
