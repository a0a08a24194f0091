namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    /// <summary>
    /// Voltage twin of SmuIListSweepScript, with the same settings and keys.
    /// </summary>
    public class SmuVListSweepScript : SmuIListSweepScript
    {
        #region 構築/破棄

        public SmuVListSweepScript()
        {
        }

        protected SmuVListSweepScript(SmuVListSweepScript x) : base(x)
        {
        }

        #endregion

        #region ICloneable メンバ
        public override object Clone()
        {
            return new SmuVListSweepScript(this);
        }
        #endregion
    }

}
