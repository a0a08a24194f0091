/*
 * Adds no state or behaviour to SmuSecondaryIListSweepScript: it inherits the key prefix and the
 * index-0 Pack and Unpack, and overrides only Clone, so a copy is created as this type.
 */
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    /// <summary>
    /// Voltage twin of SmuSecondaryIListSweepScript, with the same settings and keys.
    /// </summary>
    public class SmuSecondaryVListSweepScript
        : SmuSecondaryIListSweepScript, ISmuSecondaryVListSweepScript
    {
        #region 構築/破棄

        public SmuSecondaryVListSweepScript()
        {
        }

        protected SmuSecondaryVListSweepScript(SmuSecondaryVListSweepScript x) : base(x)
        {
        }

        #endregion

        #region ICloneable メンバ
        public override object Clone()
        {
            return new SmuSecondaryVListSweepScript(this);
        }
        #endregion
    }

}
