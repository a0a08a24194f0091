using System;
using Agilent.B1500.DataModels;
using Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    // SKELETON: to be written for real.
    public class IvListSweepChannelDefinition
    {
        public int Count { get { throw new NotImplementedException(); } }
        public IvListSweepChannel this[int index] { get { throw new NotImplementedException(); } }
        public void AssignChannels() { throw new NotImplementedException(); }
    }
    public class IvListSweepChannel
    {
        public string UnitScript { get; set; }
        public ResourceDescriptor Unit { get; set; }
    }
}
