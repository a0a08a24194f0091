using System;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    /// <summary name="PrimaryIvSweepScript">
    /// 2 端子測定(1st I-V 掃引測定)の設定値をスクリプトで指定できるセットアップ。
    /// </summary>
    public class PrimaryIvSweepScript : PrimaryIvSweepSetup, IPrimaryIvSweepScript
    {
        /// <summary>
        /// Script text for the stop condition, where null means StopCondition's descriptor is used
        /// as it is; the other two script fields follow the same rule for their own descriptors.
        /// </summary>
        private string stopConditionScript;
        private string postOutputScript;
        private string biasRetentionScript;

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public PrimaryIvSweepScript() : base(new NullSetupContext(), SmuDescriptor.CreateVirtual(), new SmuPrimaryISweepScript(), new SmuPrimaryVSweepScript())
        {
            // All three settings start as fixed descriptors, so Evaluate leaves the base values
            // untouched until a script is assigned.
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
        protected PrimaryIvSweepScript(PrimaryIvSweepScript x) : base(x)
        {
            // The script strings are carried over with the base state, so a clone evaluates the
            // same scripts as its source.
            stopConditionScript = x.stopConditionScript;
            postOutputScript = x.postOutputScript;
            biasRetentionScript = x.biasRetentionScript;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Explicit interface member that hands out the same object as the typed ISweep property
        /// below.
        /// </summary>
        ISmuPrimaryISweepScript IPrimaryIvSweepScript.ISweep
        { get { return ISweep; } }
        /// <summary>
        /// Casts the base sweep to the script type; the constructor supplies that type, so the cast
        /// holds for objects it builds.
        /// </summary>
        public new SmuPrimaryISweepScript ISweep
        { get { return (SmuPrimaryISweepScript)base.ISweep; } }

        ISmuPrimaryVSweepScript IPrimaryIvSweepScript.VSweep
        { get { return VSweep; } }
        public new SmuPrimaryVSweepScript VSweep
        { get { return (SmuPrimaryVSweepScript)base.VSweep; } }

        public override DataModels.IDescriptor StopCondition
        {
            get { return base.StopCondition; }
            // Choosing a fixed stop condition discards any stop-condition script, so Pack and
            // Evaluate then use the descriptor; Evaluate writes through base.StopCondition
            // instead, which keeps the script.
            set { base.StopCondition = value; stopConditionScript = null; }
        }
        public string StopConditionScript
        {
            get { return stopConditionScript; }
            // Setting a script does not change the descriptor, which keeps its old value until
            // Evaluate resolves the script.
            set { stopConditionScript = value; }
        }

        public override DataModels.IDescriptor PostOutput
        {
            get { return base.PostOutput; }
            // Same rule as StopCondition: a fixed post-output descriptor drops the post-output
            // script.
            set { base.PostOutput = value; postOutputScript = null; }
        }
        public string PostOutputScript
        {
            get { return postOutputScript; }
            set { postOutputScript = value; }
        }

        public override DataModels.IDescriptor BiasRetention
        {
            get { return base.BiasRetention; }
            // Same rule again for bias retention.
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
            return new PrimaryIvSweepScript(this);
        }

        /// <summary>
        /// Method to be called when evaluating the test element of measurement method.  
        /// </summary>
        /// <param name="context">Scripting context object.</param>
        public void Evaluate(IScriptContext context)
        {
            // A null context is rejected before any step runs.
            Throw.ForNull(context);

            // Steps run in this order; an exception from one stops the later ones, while results
            // of earlier steps stay applied.
            EvaluateSweep(context);
            EvaluateStopConditionScript(context);
            EvaluatePostOutputScript(context);
            EvaluateBiasRetentionScript(context);
        }

        /// <summary>
        /// Set data to package.
        /// </summary>
        public void Pack(Transport.IParameterPack package)
        {
            // Only the active sweep is checked and packed, chosen by reference comparison of Sweep
            // with each typed sweep.
            if (Sweep == ISweep)
            {
                // The limit is widened by a relative 1e-7 to absorb rounding: with a limit of 100,
                // a compliance of 100.000005 passes and 100.0001 is rejected. The exception names
                // the sweep VAR1.
                if (Math.Abs(ISweep.Compliance.Value) > ISweep.ComplianceLimit * 1.0000001) throw new Instrumentation.Models.Spa.Primitives.ServiceInterface.SmuVCmpOutOfRangeException("VAR1", ISweep.ComplianceLimit);
                ISweep.Pack(package);
            }
            else if (Sweep == VSweep)
            {
                if (Math.Abs(VSweep.Compliance.Value) > VSweep.ComplianceLimit * 1.0000001) throw new Instrumentation.Models.Spa.Primitives.ServiceInterface.SmuICmpOutOfRangeException("VAR1", VSweep.ComplianceLimit);
                VSweep.Pack(package);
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
            if (Sweep == ISweep)
            {
                ISweep.Unpack(package);
            }
            else if (Sweep == VSweep)
            {
                VSweep.Unpack(package);
            }

            // Each of the three settings is read only when its parameter is present; otherwise the
            // current value stays.
            Transport.Parameter p = package.Parameters["Measurement.Aborting.Condition"];
            if (p != null)
            {
                String tmp = null;
                p.GetValue(ref tmp);

                // Text naming a known stop criterion becomes the descriptor, which clears any
                // script; any other text is kept as script, and the descriptor keeps its previous
                // value.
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

            p = package.Parameters["Measurement.PostOutput.Value"];
            if (p != null)
            {
                String tmp = null;
                p.GetValue(ref tmp);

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

            p = package.Parameters["Measurement.PostOutput.Retention"];
            if (p != null)
            {
                String tmp = null;
                p.GetValue(ref tmp);

                // Bias retention is matched against the Switch set rather than a descriptor list
                // of this class.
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

        /// <summary>
        /// Evaluates the active sweep only when it implements IScript; otherwise nothing happens.
        /// </summary>
        private void EvaluateSweep(IScriptContext context)
        {
            IScript script = Sweep as IScript;

            if (script != null)
            {
                script.Evaluate(context);
            }
        }

        /// <summary>
        /// Resolves the script against StopConditions and stores the result in base.StopCondition,
        /// bypassing the override so the script is not cleared and can be evaluated again later.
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
                // A script that yields no string passes through unchanged; a string outside the
                // options becomes an out-of-options error carrying that value and the allowed set.
                throw new Instrumentation.Models.Spa.Primitives.ServiceInterface.SmuSweepStopConditionOutOfOptionsException(ex.Value, StopConditions);
            }
        }

        /// <summary>
        /// Same pattern as the stop condition, resolved against PostOutputs.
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

        #endregion
    }
}
