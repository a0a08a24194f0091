/*
 * Monitor setting whose source and compliance are each either a fixed value on the setup base
 * class or a script string held here. Pack writes the script text when one is set and the number
 * otherwise under the Measurement.Monitor keys, and Unpack reads either form back at the same
 * index. Evaluate computes source, then compliance, through the context and writes the numbers on
 * the base class directly, so the scripts stay in place. The class implements IScript but not
 * IPackableItem, so its Pack and Unpack are reached only through calls made on this type.
 */
using System;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Agilent.B1500.Test.Methods;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    /// <summary>
    /// Monitor whose source and compliance can each be a fixed value or a numeric script. The
    /// unit is packed by the holder, not here.
    /// </summary>
    public class SmuIvMonitorScript
        : SmuIvMonitorSetup, IScript
    {
        #region 構築/破棄

        /// <summary>
        /// No parameterless constructor exists here; a setup context and an SMU descriptor are
        /// required, and both scripts start unset.
        /// </summary>
        public SmuIvMonitorScript(ISetupContext context, SmuDescriptor smuDscr) : base(context, smuDscr)
        {
            sourceScript = null;
            complianceScript = null;
        }

        protected SmuIvMonitorScript(SmuIvMonitorScript x) : base(x)
        {
            // Copy constructor used by Clone; the script strings are shared, which is harmless
            // because strings are immutable.
            sourceScript = x.sourceScript;
            complianceScript = x.complianceScript;
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// Null while Source is a plain fixed value.
        /// </summary>
        private string sourceScript;
        /// <summary>
        /// Setting a fixed value clears the script. Evaluate writes through base.Source, so the
        /// script stays in place for the next run.
        /// </summary>
        public override IQualifiedDouble Source
        {
            get { return base.Source; }
            set { base.Source = value; sourceScript = null; }
        }
        public string SourceScript
        {
            // Storing a script leaves Source's number unchanged until Evaluate runs.
            get { return sourceScript; }
            set { sourceScript = value; }
        }

        /// <summary>
        /// Null while Compliance is a plain fixed value; assigning Compliance through its property
        /// resets it to null.
        /// </summary>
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
            return new SmuIvMonitorScript(this);
        }
        #endregion

        #region IScript メンバ

        public void Evaluate(IScriptContext context)
        {
            Throw.ForNull(context);

            // Source is evaluated before compliance; an exception from the source script leaves
            // compliance unevaluated.
            EvaluateSourceScript(context);
            EvaluateComplianceScript(context);
        }

        #endregion

        #region Pack/Unpack

        public void Pack(IParameterPack package, int index)
        {
            Throw.ForNull(package);

            // For example, with SourceScript "x" and no compliance script, Source is packed as the
            // text "x" and Compliance as its current number.
            if (SourceScript != null)
            {
                package.AddParameter(
                    "Measurement.Monitor.Source",
                    index, SourceScript);
            }
            else
            {
                package.AddParameter(
                    "Measurement.Monitor.Source",
                    index, Source.Value);
            }

            if (ComplianceScript != null)
            {
                package.AddParameter(
                    "Measurement.Monitor.Compliance",
                    index, ComplianceScript);
            }
            else
            {
                package.AddParameter(
                    "Measurement.Monitor.Compliance",
                    index, Compliance.Value);
            }
        }

        /// <summary>
        /// The translators are taken as the holder passes them; source and compliance carry no
        /// unit text to translate.
        /// </summary>
        public void Unpack(IParameterPack package, int index, IParameterTranslatorSet translators)
        {
            Throw.ForNull(package);

            Parameter p;
            string stringValue;
            double dblValue;

            // A parameter missing from the package leaves that quantity unchanged; for a present
            // one the string form is tried first.
            p = package.Parameters[
                "Measurement.Monitor.Source", index];
            if (p != null)
            {
                stringValue = null;
                p.GetValue(ref stringValue);

                if (stringValue != null)
                {
                    // Only the script is replaced; Source keeps its number until Evaluate runs.
                    SourceScript = stringValue;
                }
                else
                {
                    // Seeding with the current value means that if GetValue leaves the ref
                    // argument untouched, Source keeps its number.
                    dblValue = Source.Value;
                    p.GetValue(ref dblValue);
                    // The property setter also clears any earlier SourceScript, so the unpacked
                    // number is what Pack writes next.
                    Source = new FullScaleQualifiedDouble(dblValue);
                }
            }

            p = package.Parameters[
                "Measurement.Monitor.Compliance", index];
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
                    // As with Source, this assignment clears ComplianceScript.
                    Compliance = new FullScaleQualifiedDouble(dblValue);
                }
            }
        }

        #endregion

        #region その他のメソッド

        private void EvaluateSourceScript(IScriptContext context)
        {
            if (sourceScript == null)
                return;

            try
            {
                // Writing to base.Source skips this class's setter, so sourceScript is kept for
                // the next run.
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
                // The number goes to base.Compliance, so complianceScript is not cleared;
                // NonNumericScriptException propagates unchanged.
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
