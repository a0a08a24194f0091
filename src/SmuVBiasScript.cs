namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    /// <summary>
    /// Voltage bias; its settings, scripts and keys are those of the current bias.
    /// </summary>
    public class SmuVBiasScript
        : SmuIBiasScript
    {
        #region 構築/破棄

        public SmuVBiasScript()
        {
        }

        protected SmuVBiasScript(SmuVBiasScript x) : base(x)
        {
        }

        #endregion

        #region ICloneable メンバ
        public override object Clone()
        {
            return new SmuVBiasScript(this);
        }
        #endregion
    }

}
