/*
 * Extends the multi-channel primary I-V sweep setup so that locus, scale, step, stop condition,
 * post-sweep output and bias retention can each be a fixed value or script text, over a sequence
 * of script-capable sweep ranges. A script field is null while its fixed value is in force, and
 * the public setter of that value clears it. Unpack reads range parameters by position and turns
 * each known name into a fixed value, keeping other text as script. Evaluate resolves scripts in a
 * fixed order: locus, scale, ranges, step, then the rest. Pack writes the ranges by index, then
 * each setting as script text or fixed value.
 */
using System;
using System.Xml.Serialization;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    /// <summary name="PrimaryMultiChannelIvSweepScript">
    /// 2 端子測定の設定値をスクリプトで指定できるセットアップ。
    /// </summary>
    [XmlRoot("PrimaryMultiChannelIvSweepScript", Namespace = "Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo")]
    public class PrimaryMultiChannelIvSweepScript : PrimaryMultiChannelIvSweepSetup, IPrimaryMultiChannelIvSweepScript
    {
        /// <summary>
        /// Each script field is null while the matching fixed value is in force, and the public
        /// setter of that value clears it.
        /// </summary>
        private string locusScript;
        private string scaleScript;
        private string stepScript;
        private string stopConditionScript;
        private string postOutputScript;
        private string biasRetentionScript;

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public PrimaryMultiChannelIvSweepScript() :
            base(new NullSetupContext(), new SmuIvSweepRangeScriptSequence())
        {
            // Every setting starts as a fixed value.
            locusScript = null;
            scaleScript = null;
            stepScript = null;
            stopConditionScript = null;
            postOutputScript = null;
            biasRetentionScript = null;
        }
        #endregion

        #region Copy constructor

        /// <summary>
        /// Copy constructor.
        /// <param name="x">Source object to be copied.</param>
        /// </summary>
        protected PrimaryMultiChannelIvSweepScript(PrimaryMultiChannelIvSweepScript x) : base(x)
        {
            // Script strings are copied along with the base state, so a clone evaluates the same
            // scripts.
            locusScript = x.locusScript;
            scaleScript = x.scaleScript;
            stepScript = x.stepScript;
            stopConditionScript = x.stopConditionScript;
            postOutputScript = x.postOutputScript;
            biasRetentionScript = x.biasRetentionScript;
        }
        #endregion

        #region Properties

        /// <summary>
        /// For XmlSerializer.
        /// </summary>
        [XmlIgnore]
        public override Instrumentation.Models.TelbeTo.Primitives.SmuIvSweepRangeSetup[] SetupSequenceIO
        { get { return null; } set { } }

        /// <summary>
        /// For XmlSerializer.
        /// </summary>
        [XmlArrayItem(typeof(SmuIvSweepRangeScript))]
        public virtual Instrumentation.Models.TelbeTo.Primitives.SmuIvSweepRangeSetup[] ScriptSetupSequenceIO
        {
            // Exposes the base sequence under a new XML name, with array items declared as
            // SmuIvSweepRangeScript; the inherited SetupSequenceIO above is hidden from
            // XmlSerializer, returns null and ignores assignments.
            get { return base.SetupSequenceIO; }
            set { base.SetupSequenceIO = value; }
        }

        /// <summary>
        /// The cast relies on Sequence holding the script-capable sequence supplied by the
        /// constructor and CreateSequence.
        /// </summary>
        [XmlIgnore]
        ISmuIvSweepRangeScriptSequence IPrimaryMultiChannelIvSweepScript.Sequence
        {
            get { return (ISmuIvSweepRangeScriptSequence)this.Sequence; }
        }

        /// <summary>
        /// This descriptor override is marked XmlIgnore, while the paired public read-write string
        /// property is not, so XmlSerializer sees the script text.
        /// </summary>
        [XmlIgnore]
        public override DataModels.IDescriptor Locus
        {
            get { return base.Locus; }
            // Choosing a fixed locus drops the locus script.
            set { base.Locus = value; locusScript = null; }
        }
        public string LocusScript
        {
            get { return locusScript; }
            set { locusScript = value; }
        }

        [XmlIgnore]
        public override DataModels.IDescriptor Scale
        {
            get { return base.Scale; }
            set { base.Scale = value; scaleScript = null; }
        }
        public string ScaleScript
        {
            get { return scaleScript; }
            set { scaleScript = value; }
        }

        [XmlIgnore]
        public override DataModels.IQualifiedDouble Step
        {
            // With a fixed scale, the base step is returned. The exception is log mode with any
            // range whose start or stop comes from a script, where a NaN with an invalid qualifier
            // is returned instead. With a scale script, whose value is not known yet, the
            // linear-mode step is returned.
            get
            {
                if (scaleScript == null)
                {
                    if (IsStepNotCalculate())
                    {
                        return new DataModels.IntegralQualifiedDouble(double.NaN, new DataModels.InvalidValidityQualifier());
                    }

                    return base.Step;
                }

                return base.GetStepForLinearSweepMode();
            }
            set
            {
                // The setter branches the same way on scaleScript and clears the step script in
                // both cases.
                if (scaleScript == null)
                {
                    base.Step = value;
                }
                else
                {
                    base.SetStepForLinearSweepMode(value);
                }

                stepScript = null;
            }
        }
        public string StepScript
        {
            get { return stepScript; }
            set { stepScript = value; }
        }

        [XmlIgnore]
        public override DataModels.IDescriptor StopCondition
        {
            get { return base.StopCondition; }
            // Same rule for stop condition, post output and bias retention below: a fixed value
            // drops the matching script.
            set { base.StopCondition = value; stopConditionScript = null; }
        }
        public string StopConditionScript
        {
            get { return stopConditionScript; }
            set { stopConditionScript = value; }
        }

        [XmlIgnore]
        public override DataModels.IDescriptor PostOutput
        {
            get { return base.PostOutput; }
            set { base.PostOutput = value; postOutputScript = null; }
        }
        public string PostOutputScript
        {
            get { return postOutputScript; }
            set { postOutputScript = value; }
        }

        [XmlIgnore]
        public override DataModels.IDescriptor BiasRetention
        {
            get { return base.BiasRetention; }
            set { base.BiasRetention = value; biasRetentionScript = null; }
        }
        public string BiasRetentionScript
        {
            get { return biasRetentionScript; }
            set { biasRetentionScript = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// "Cloneable" interface.
        /// </summary>
        public override object Clone()
        {
            return new PrimaryMultiChannelIvSweepScript(this);
        }

        /// <summary>
        /// Method to be called when evaluating the test element of measurement method.  
        /// </summary>
        /// <param name="context">Scripting context object.</param>
        public void Evaluate(IScriptContext context)
        {
            Throw.ForNull(context);

            // The step script is evaluated only after locus, scale and every scriptable range have
            // been; an exception stops the remaining steps, while earlier results stay applied.
            EvaluateLocusScript(context);
            EvaluateScaleScript(context);

            for (int i = 0; i < Sequence.Count; ++i)
            {
                IScript script = Sequence[i] as IScript;

                if (script != null)
                {
                    script.Evaluate(context);
                }
            }

            EvaluateStepScript(context);
            EvaluateStopConditionScript(context);
            EvaluatePostOutputScript(context);
            EvaluateBiasRetentionScript(context);
        }

        /// <summary>
        /// Set data to package.
        /// </summary>
        public void Pack(Transport.IParameterPack package)
        {
            // Each packable range writes its parameters under its sequence position, the index
            // that Unpack later finds again through the Start key.
            for (int i = 0; i < Sequence.Count; ++i)
            {
                IPackableItem item = Sequence[i] as IPackableItem;

                if (item != null)
                {
                    item.Pack(package, i);
                }
            }

            package.AddParameter("Measurement.Primary.Locus", 0, (locusScript == null) ? Locus.ToString() : locusScript);
            package.AddParameter("Measurement.Primary.Scale", 0, (scaleScript == null) ? Scale.ToString() : scaleScript);
            // Count carries either the step script text or the numeric step taken from the Step
            // getter, so it can be NaN in the log-mode case described there.
            if (stepScript != null)
            {
                package.AddParameter("Measurement.Primary.Count", 0, stepScript);
            }
            else
            {
                package.AddParameter("Measurement.Primary.Count", 0, Step.Value);
            }
            package.AddParameter("Measurement.Aborting.Condition", 0, (stopConditionScript == null) ? StopCondition.ToString() : stopConditionScript);
            package.AddParameter("Measurement.PostOutput.Value", 0, (postOutputScript == null) ? PostOutput.ToString() : postOutputScript);
            package.AddParameter("Measurement.PostOutput.Retention", 0, (biasRetentionScript == null) ? BiasRetention.ToString() : biasRetentionScript);
        }

        /// <summary>
        /// Set data from package.
        /// </summary>
        /// <param name="package">unpack object</param>
        public void Unpack(Transport.IParameterPack package)
        {
            // A null package is rejected first.
            Throw.ForNull(package);

            // Range positions are located by the Start key, and only as many ranges as both lists
            // allow are filled: three Start entries and two ranges fill ranges 0 and 1 and ignore
            // the third entry.
            int[] indices = package.Parameters.IndicesOf("Measurement.Primary.Start");
            for (int i = 0, count = Math.Min(indices.Length, Sequence.Count); i < count; ++i)
            {
                IPackableItem item = Sequence[i] as IPackableItem;

                if (item != null)
                {
                    Transport.Parameter p = package.Parameters[indices[i]];
                    // The range unpacks from the index stored on the found parameter, not from the
                    // loop counter.
                    item.Unpack(package, p.Index);
                }
            }

            Transport.Parameter q = package.Parameters["Measurement.Primary.Locus"];
            if (q != null)
            {
                String tmp = null;
                q.GetValue(ref tmp);
                // A locus recognised by SweepMode becomes the fixed locus and clears the script;
                // any other text is kept as locus script, while Locus keeps its previous value.
                DataModels.IDescriptor v = Instrumentation.Models.TelbeTo.Intrinsics.SweepMode.FindInLoci(tmp);

                if (v != null)
                {
                    Locus = v;
                }
                else
                {
                    locusScript = tmp;
                }
            }

            // Scale is read before Count, so the Step setter below branches on the scale state
            // just unpacked.
            q = package.Parameters["Measurement.Primary.Scale"];
            if (q != null)
            {
                String tmp = null;
                q.GetValue(ref tmp);
                DataModels.IDescriptor v = Instrumentation.Models.TelbeTo.Primitives.SweepScale.FindInSet(tmp);

                if (v != null)
                {
                    Scale = v;
                }
                else
                {
                    scaleScript = tmp;
                }
            }

            q = package.Parameters["Measurement.Primary.Count"];
            if (q != null)
            {
                String tmp = null;
                // If the parameter yields a string, it is kept unparsed as step script. Otherwise
                // it is read as a number, defaulting to the current step, and assigned through the
                // public Step setter, which clears the step script.
                q.GetValue(ref tmp);

                if (tmp != null)
                {
                    stepScript = tmp;
                }
                else
                {
                    double val = Step.Value;
                    q.GetValue(ref val);
                    Step = new DataModels.FullScaleQualifiedDouble(val);
                }
            }

            // The remaining three settings follow one pattern: a known name becomes the
            // descriptor, and other text is kept as script.
            q = package.Parameters["Measurement.Aborting.Condition"];
            if (q != null)
            {
                String tmp = null;
                q.GetValue(ref tmp);

                DataModels.IDescriptor v = Instrumentation.Models.TelbeTo.Primitives.SweepStopCriterion.FindInSet(tmp);

                if (v != null)
                {
                    StopCondition = v;
                }
                else
                {
                    stopConditionScript = tmp;
                }
            }

            q = package.Parameters["Measurement.PostOutput.Value"];
            if (q != null)
            {
                String tmp = null;
                q.GetValue(ref tmp);

                // PostSweepOutput.FindInSet で扱えない値はスクリプトとして保持し、PostOutput に設定しない
                DataModels.IDescriptor v = Instrumentation.Models.TelbeTo.Intrinsics.PostSweepOutput.FindInSet(tmp);

                if (v != null)
                {
                    PostOutput = v;
                }
                else
                {
                    postOutputScript = tmp;
                }
            }

            q = package.Parameters["Measurement.PostOutput.Retention"];
            if (q != null)
            {
                String tmp = null;
                q.GetValue(ref tmp);

                Instrumentation.Models.TelbeTo.Intrinsics.Switch v = Instrumentation.Models.TelbeTo.Intrinsics.Switch.FindInSet(tmp);

                if (v != null)
                {
                    BiasRetention = v;
                }
                else
                {
                    biasRetentionScript = tmp;
                }
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Returns the script-capable sequence type, matching the casts to script ranges elsewhere
        /// in this class.
        /// </summary>
        protected override Instrumentation.Models.TelbeTo.Primitives.SmuIvSweepRangeSetupSequence CreateSequence(
            Instrumentation.Models.TelbeTo.Primitives.SmuIvSweepRangeSetup[] setups)
        {
            return new SmuIvSweepRangeScriptSequence(setups);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Evaluates the locus script to a string and looks it up among the loci. A match is
        /// written to base.Locus, which keeps the script. No match raises an out-of-options error
        /// naming the value and the loci; it leaves the try block, since only non-string results
        /// are caught.
        /// </summary>
        private void EvaluateLocusScript(IScriptContext context)
        {
            if (locusScript == null)
                return;

            try
            {
                string val = context.EvaluateAsString(locusScript);
                DataModels.IDescriptor d = Instrumentation.Models.TelbeTo.Intrinsics.SweepMode.FindInLoci(val);
                if (d == null)
                {
                    throw new Instrumentation.Models.Spa.Primitives.ServiceInterface.SmuSweepLocusOutOfOptionsException(val, Instrumentation.Models.TelbeTo.Intrinsics.SweepMode.Loci);
                }
                base.Locus = d;
            }
            catch (Methods.ServiceInterface.NonStringScriptException)
            {
                throw;
            }
        }

        /// <summary>
        /// The script is evaluated first, then its result is matched against Scales with
        /// DescriptorFinder, and no match raises an out-of-options error. Writing base.Scale keeps
        /// scaleScript, so the Step property stays in its linear-mode branch.
        /// </summary>
        private void EvaluateScaleScript(IScriptContext context)
        {
            if (scaleScript == null)
                return;

            string val = string.Empty;

            try
            {
                val = context.EvaluateAsString(scaleScript);
            }
            catch (Methods.ServiceInterface.NonStringScriptException)
            {
                throw;
            }

            DataModels.IDescriptor d = DataModels.DescriptorFinder.Find(val, Scales);
            if (d == null)
            {
                throw new Instrumentation.Models.Spa.Primitives.ServiceInterface.SmuSweepScaleOutOfOptionsException(val, Scales);
            }

            base.Scale = d;
        }

        /// <summary>
        /// Evaluates the step script as a number and writes it to base.Step directly, bypassing the
        /// override, so the step script is kept and the scale-dependent branching is not applied.
        /// </summary>
        private void EvaluateStepScript(IScriptContext context)
        {
            if (stepScript == null)
                return;

            try
            {
                base.Step = context.EvaluateAsNumeric(stepScript);
            }
            catch (Methods.ServiceInterface.NonNumericScriptException)
            {
                throw;
            }
        }

        /// <summary>
        /// Resolves the script against StopConditions; an unresolved value becomes an
        /// out-of-options error carrying that value and the allowed set.
        /// </summary>
        private void EvaluateStopConditionScript(IScriptContext context)
        {
            if (stopConditionScript == null)
                return;

            try
            {
                base.StopCondition = DescriptorResolver.Resolve(context.EvaluateAsString(stopConditionScript), StopConditions);
            }
            catch (Methods.ServiceInterface.NonStringScriptException)
            {
                throw;
            }
            catch (UnresolvedDescriptorException ex)
            {
                throw new Instrumentation.Models.Spa.Primitives.ServiceInterface.SmuSweepStopConditionOutOfOptionsException(ex.Value, StopConditions);
            }
        }

        /// <summary>
        /// Same pattern, resolved against PostOutputs.
        /// </summary>
        private void EvaluatePostOutputScript(IScriptContext context)
        {
            if (postOutputScript == null)
                return;

            try
            {
                base.PostOutput = DescriptorResolver.Resolve(context.EvaluateAsString(postOutputScript), PostOutputs);
            }
            catch (Methods.ServiceInterface.NonStringScriptException)
            {
                throw;
            }
            catch (UnresolvedDescriptorException ex)
            {
                throw new Instrumentation.Models.Spa.Primitives.ServiceInterface.PostOutputOutOfOptionsException(ex.Value, PostOutputs);
            }
        }

        /// <summary>
        /// Same pattern, resolved against the Switch set.
        /// </summary>
        private void EvaluateBiasRetentionScript(IScriptContext context)
        {
            if (biasRetentionScript == null)
                return;

            try
            {
                base.BiasRetention = DescriptorResolver.Resolve(context.EvaluateAsString(biasRetentionScript), Instrumentation.Models.TelbeTo.Intrinsics.Switch.Set);
            }
            catch (Methods.ServiceInterface.NonStringScriptException)
            {
                throw;
            }
            catch (UnresolvedDescriptorException ex)
            {
                throw new Instrumentation.Models.Spa.Primitives.ServiceInterface.BiasRetentionOutOfOptionsException(ex.Value, Instrumentation.Models.TelbeTo.Intrinsics.Switch.Set);
            }
        }

        /// <summary>
        /// True in log sweep mode when no scale script is held and at least one range takes its
        /// start or stop from a script.
        /// </summary>
        private Boolean IsStepNotCalculate()
        {
            return (IsLogSweepMode() && HasScriptableStartOrStopValue() && scaleScript == null);
        }

        /// <summary>
        /// Scans ranges in order and stops at the first whose active sweep has a start or stop
        /// script; each range is treated as SmuIvSweepRangeScript.
        /// </summary>
        private Boolean HasScriptableStartOrStopValue()
        {
            for (int i = 0; i < Sequence.Count; ++i)
            {
                if (GetEffectiveStartScript(Sequence[i] as SmuIvSweepRangeScript) != null ||
                    GetEffectiveStopScript(Sequence[i] as SmuIvSweepRangeScript) != null)
                {
                    return true;
                }
            }

            return false;
        }

        private String GetEffectiveStartScript(SmuIvSweepRangeScript script)
        {
            if (!script.Sweep.Equals(script.ISweep))
            {
                return script.VSweep.StartScript;
            }
            else
            {
                return script.ISweep.StartScript;
            }
        }

        /// <summary>
        /// Same choice for the stop script.
        /// </summary>
        private String GetEffectiveStopScript(SmuIvSweepRangeScript script)
        {
            if (!script.Sweep.Equals(script.ISweep))
            {
                return script.VSweep.StopScript;
            }
            else
            {
                return script.ISweep.StopScript;
            }
        }
        #endregion
    }
}
