using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    /// <summary>
    /// Bias channel whose current and voltage biases are script-capable; only the active one is
    /// packed, unpacked or evaluated.
    /// </summary>
    public class SmuIvBiasScript :
        SmuIvBiasSetup,
        IScript,
        IPackableItem
    {
        // definition of IPackableItem
        public void Pack(Agilent.B1500.Transport.IParameterPack package, int index)
        {
            Throw.ForNull(package);

            // Reference comparison picks the active bias; if Bias is neither, nothing is written.
            if (this.Bias == this.IBias)
            {
                this.IBias.Pack(package, index);
                return;
            }

            if (this.Bias == this.VBias)
            {
                this.VBias.Pack(package, index);
                return;
            }
        }

        public void Unpack(Agilent.B1500.Transport.IParameterPack package, int index)
        {
            Throw.ForNull(package);

            if (this.Bias == this.IBias)
            {
                this.IBias.Unpack(package, index);
                return;
            }

            if (this.Bias == this.VBias)
            {
                this.VBias.Unpack(package, index);
                return;
            }
        }

        public new SmuIBiasScript IBias
        {
            get
            {
                return (SmuIBiasScript)base.IBias;
            }
        }

        public new SmuVBiasScript VBias
        {
            get
            {
                return (SmuVBiasScript)base.VBias;
            }
        }


        /// <summary>
        /// Parameterless form with a null context and a virtual SMU.
        /// </summary>
        public SmuIvBiasScript() : base(new NullSetupContext(), SmuDescriptor.CreateVirtual(), new SmuIBiasScript(), new SmuVBiasScript()) { }

        public SmuIvBiasScript(ISetupContext context, SmuDescriptor smuDscr) :
            base(context, smuDscr, new SmuIBiasScript(), new SmuVBiasScript())
        { }

        protected SmuIvBiasScript(SmuIvBiasScript x) : base(x) { }

        public override object Clone()
        {
            return new SmuIvBiasScript(this);
        }

        public void Evaluate(IScriptContext context)
        {
            Throw.ForNull(context);
            this.EvaluateBiasScript(context);
        }

        /// <summary>
        /// A bias that is not an IScript is skipped silently.
        /// </summary>
        private void EvaluateBiasScript(IScriptContext context)
        {
            IScript script = this.Bias as IScript;
            if (script != null)
            {
                script.Evaluate(context);
            }
        }
    }
}
