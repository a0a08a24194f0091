using System;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    /// <summary name="SecondaryIvListSweepScript">
    /// 2 端子測定(2nd I-V リストスイープ測定)の設定値をスクリプトで指定できるセットアップ。
    /// </summary>
    public class SecondaryIvListSweepScript : SecondaryIvListSweepSetup, ISecondaryIvListSweepScript
    {
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public SecondaryIvListSweepScript()
            : base(new NullSetupContext(), SmuDescriptor.CreateVirtual(), new SmuSecondaryIListSweepScript(), new SmuSecondaryVListSweepScript())
        {
        }
        #endregion Constructor

        #region Copy constructor

        /// <summary>
        /// Copy constructor.
        /// <param name="x">Source object to be copied.</param>
        /// </summary>
        protected SecondaryIvListSweepScript(SecondaryIvListSweepScript x) : base(x)
        {

        }
        #endregion

        #region Properties

        /// <summary>
        /// Explicit interface member returning the same object as the typed property, whose cast
        /// relies on the constructor supplying the script sweep types.
        /// </summary>
        ISmuSecondaryIListSweepScript ISecondaryIvListSweepScript.ISweep
        { get { return ISweep; } }
        public new SmuSecondaryIListSweepScript ISweep
        { get { return (SmuSecondaryIListSweepScript)base.ISweep; } }

        ISmuSecondaryVListSweepScript ISecondaryIvListSweepScript.VSweep
        { get { return VSweep; } }
        public new SmuSecondaryVListSweepScript VSweep
        { get { return (SmuSecondaryVListSweepScript)base.VSweep; } }

        #endregion Properties

        #region Methods

        /// <summary>
        /// "Cloneable" interface.
        /// </summary>
        public override object Clone()
        {
            return new SecondaryIvListSweepScript(this);
        }

        /// <summary>
        /// Method to be called when evaluating the test element of measurement method.  
        /// </summary>
        /// <param name="context">Scripting context object.</param>
        public void Evaluate(IScriptContext context)
        {
            Throw.ForNull(context);

            // The context is null-checked before the enabled check, so a null context fails even
            // when the sweep is disabled.
            if (!Sweep.Enabled)
                return;

            IScript script = Sweep as IScript;

            if (script != null)
            {
                script.Evaluate(context);
            }
        }

        /// <summary>
        /// Set data to package.
        /// </summary>
        public void Pack(Transport.IParameterPack package)
        {
            // Nothing is written for a disabled sweep.
            if (!Sweep.Enabled)
                return;

            if (Sweep == ISweep)
            {
                // Same relative 1e-7 tolerance as the primary setup: with a limit of 0.1,
                // compliances up to 0.10000001 pass. The sweep is reported as VAR2.
                if (Math.Abs(ISweep.Compliance.Value) > ISweep.ComplianceLimit * 1.0000001) throw new Instrumentation.Models.Spa.Primitives.ServiceInterface.SmuVCmpOutOfRangeException("VAR2", ISweep.ComplianceLimit);
                ISweep.Pack(package);
            }
            else if (Sweep == VSweep)
            {
                if (Math.Abs(VSweep.Compliance.Value) > VSweep.ComplianceLimit * 1.0000001) throw new Instrumentation.Models.Spa.Primitives.ServiceInterface.SmuICmpOutOfRangeException("VAR2", VSweep.ComplianceLimit);
                VSweep.Pack(package);
            }
        }

        /// <summary>
        /// Set data from package.
        /// </summary>
        /// <param name="package">unpack object</param>
        public void Unpack(Transport.IParameterPack package)
        {
            // Unpacking depends on the current enabled state, so the sweep must already be enabled
            // for its parameters to be read.
            if (!Sweep.Enabled)
                return;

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
