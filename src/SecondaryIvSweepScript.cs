/*
 * Holds a secondary sweep that is either a current sweep (ISweep) or a voltage sweep (VSweep), and
 * acts on whichever one the base property Sweep currently refers to. Evaluate, Pack and Unpack all
 * return at once when that sweep is disabled; otherwise they hand the work to the active sweep.
 * Pack checks the sweep's compliance against its limit before writing parameters. Unpack does not
 * check it. The default constructor seeds the base with script-capable sweep objects, and the
 * ISweep and VSweep getters rely on that when they cast.
 */
using System;
using Agilent.B1500.InterOpModels;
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
    public class SecondaryIvSweepScript : SecondaryIvSweepSetup, ISecondaryIvSweepScript, IScript, IPackable
    {
        #region Initializing

        public SecondaryIvSweepScript()
            : base(new NullSetupContext(), SmuDescriptor.CreateVirtual(),
                    new SmuSecondaryISweepScript(), new SmuSecondaryVSweepScript()) { }

        /// <summary>
        /// Copy constructor used by Clone; the base constructor decides what is copied from x.
        /// </summary>
        protected SecondaryIvSweepScript(SecondaryIvSweepScript x) : base(x) { }
        
        #endregion

        #region IPrimitiveScriptSetup メンバー

        ISmuSecondaryISweepScript ISecondaryIvSweepScript.ISweep
        {
            get { return ISweep; }
        }

        /// <summary>
        /// Hides the base property to expose the script type; the cast assumes the base holds a
        /// SmuSecondaryISweepScript, as both constructors arrange.
        /// </summary>
        public new SmuSecondaryISweepScript ISweep
        {
            get { return (SmuSecondaryISweepScript)base.ISweep; }
        }

        ISmuSecondaryVSweepScript ISecondaryIvSweepScript.VSweep
        {
            get { return VSweep; }
        }

        public new SmuSecondaryVSweepScript VSweep
        {
            get { return (SmuSecondaryVSweepScript)base.VSweep; }
        }

        #endregion

        #region ICloneable メンバー

        public override object Clone()
        {
            return new SecondaryIvSweepScript(this);
        }

        #endregion

        #region IScript メンバー

        public void Evaluate(IScriptContext context)
        {
            Throw.ForNull(context);

            // A disabled sweep has its scripts left unevaluated.
            if (!Sweep.Enabled)
                return;
            
            // The `as` cast lets a sweep that is not an IScript be skipped without error.
            var script = Sweep as IScript;
            if(script != null)
                script.Evaluate(context);
        }

        #endregion

        #region IPackable メンバー

        public void Pack(IParameterPack package)
        {
            if (!Sweep.Enabled)
                return;

            // Reference comparison picks the active sweep; if Sweep is neither object, nothing is
            // packed.
            if (Sweep == ISweep)
            {
                // compliance range validation
                if (Math.Abs(ISweep.Compliance.Value) > ISweep.ComplianceLimit * 1.0000001)
                {
                    // The 1.0000001 factor allows for rounding: with a limit of 0.1 the threshold
                    // is 0.10000001, so 0.1000000005 passes and 0.1000001 throws.
                    throw new SmuVCmpOutOfRangeException("VAR2", ISweep.ComplianceLimit);
                }

                ISweep.Pack(package);
            }
            else if (Sweep == VSweep)
            {
                // compliance range validation
                if (Math.Abs(VSweep.Compliance.Value) > VSweep.ComplianceLimit * 1.0000001)
                {
                    throw new SmuICmpOutOfRangeException("VAR2", VSweep.ComplianceLimit);
                }

                VSweep.Pack(package);
            }
        }

        public void Unpack(IParameterPack package)
        {
            if (!Sweep.Enabled)
                return;

            // The same reference test as Pack, but there is no compliance check on the way in.
            if (Sweep == ISweep)
            {
                ISweep.Unpack(package);
            }
            else if (Sweep == VSweep)
            {
                VSweep.Unpack(package);
            }
        }

        #endregion
    }
}
