using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    /// <summary name="IvListSweepSourceScript">
    /// Source of an IV list sweep whose primary channels and secondary sweep can be given by
    /// scripts.
    /// </summary>
    public class IvListSweepSourceScript : IvListSweepSourceSetup, IIvListSweepSourceScript
    {
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public IvListSweepSourceScript()
            : base(new NullSetupContext(), new PrimaryIvListSweepSetup(new NullSetupContext(), new SmuIvListSweepScriptSequence()), new SecondaryIvListSweepScript())
        {
        }
        #endregion Constructor

        #region Copy constructor

        /// <summary>
        /// Copy constructor.
        /// <param name="x">Source object to be copied.</param>
        /// </summary>
        protected IvListSweepSourceScript(IvListSweepSourceScript x) : base(x)
        {

        }
        #endregion

        #region Properties

        public new SecondaryIvListSweepScript Secondary
        { get { return (SecondaryIvListSweepScript)base.Secondary; } }

        #endregion Properties

        #region Methods

        /// <summary>
        /// "Cloneable" interface.
        /// </summary>
        public override object Clone()
        {
            return new IvListSweepSourceScript(this);
        }

        /// <summary>
        /// Method to be called when evaluating the test element of measurement method.  
        /// </summary>
        /// <param name="context">Scripting context object.</param>
        public void Evaluate(IScriptContext context)
        {
            Throw.ForNull(context);

            for (int i = 0; i < Primary.Sequence.Count; ++i)
            {
                IScript script = Primary.Sequence[i] as IScript;

                if (script != null)
                {
                    script.Evaluate(context);
                }
            }

            Secondary.Evaluate(context);
        }

        /// <summary>
        /// Set data to package.
        /// </summary>
        public void Pack(Transport.IParameterPack package)
        {
            Throw.ForNull(package);

            for (int i = 0; i < Primary.Sequence.Count; ++i)
            {
                IPackableItem item = Primary.Sequence[i] as IPackableItem;

                if (item != null)
                {
                    // Each channel is packed with its position i as the parameter index, and
                    // Unpack reads it back from the same index.
                    item.Pack(package, i);
                }
            }

            Secondary.Pack(package);
        }

        /// <summary>
        /// Set data from package.
        /// </summary>
        /// <param name="package">unpack object</param>
        public void Unpack(Transport.IParameterPack package)
        {
            Throw.ForNull(package);

            for (int i = 0; i < Primary.Sequence.Count; ++i)
            {
                IPackableItem item = Primary.Sequence[i] as IPackableItem;

                if (item != null)
                {
                    item.Unpack(package, i);
                }
            }

            Secondary.Unpack(package);
        }
        #endregion
    }
}
