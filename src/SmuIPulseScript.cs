/*
 * Current pulse for a whole function. It keeps every script and fixed value of the channel pulse.
 * Its parameterless Pack and Unpack pass index 0 to the indexed forms, so its parameters share
 * their keys with a channel at index 0.
 */
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;
using Agilent.B1500.Test.Methods;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    /// <summary>
    /// Current pulse of a function: the channel pulse's settings, packed without an index (as
    /// index 0).
    /// </summary>
    public class SmuIPulseScript
        : SmuIPulseChannelScript, ISmuIPulseScript, IPackable
    {
        #region 構築/破棄

        public SmuIPulseScript()
        {
        }

        /// <summary>
        /// Copy constructor for Clone; all state lives in the base class.
        /// </summary>
        protected SmuIPulseScript(SmuIPulseScript x) : base(x)
        {
        }

        #endregion

        #region ICloneable メンバ
        public override object Clone()
        {
            return new SmuIPulseScript(this);
        }
        #endregion

        #region IPackable メンバ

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
