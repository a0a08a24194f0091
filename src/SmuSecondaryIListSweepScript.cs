/*
 * Reuses the list sweep of its base class for the secondary sweep: it overrides only the KeyPrefix
 * string and adds Pack and Unpack overloads without an index, which pass index 0 to the base's
 * indexed overloads. Clone goes through the protected copy constructor, so the copy is created as
 * this type rather than as the base type.
 */
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    /// <summary>
    /// Secondary list sweep: the settings and packing of SmuIListSweepScript under the
    /// "Measurement.Secondary." keys at index 0.
    /// </summary>
    public class SmuSecondaryIListSweepScript
        : SmuIListSweepScript, ISmuSecondaryIListSweepScript
    {
        #region 構築/破棄

        public SmuSecondaryIListSweepScript()
        {
        }

        protected SmuSecondaryIListSweepScript(SmuSecondaryIListSweepScript x) : base(x)
        {
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// Subclasses inherit this prefix unless they override it again;
        /// SmuSecondaryVListSweepScript does not, so it uses the same string.
        /// </summary>
        protected override string KeyPrefix { get { return "Measurement.Secondary."; } }

        #endregion

        #region ICloneable メンバ
        public override object Clone()
        {
            return new SmuSecondaryIListSweepScript(this);
        }
        #endregion

        #region IPackable メンバ

        /// <summary>
        /// The index is fixed at 0, so one instance fills only the first slot under its keys, and
        /// Unpack reads back from that same slot.
        /// </summary>
        public void Pack(IParameterPack package)
        {
            Pack(package, 0);
        }

        public void Unpack(IParameterPack package)
        {
            Unpack(package, 0);
        }

        #endregion
    }

}
