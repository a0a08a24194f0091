using System;

using ResourceDescriptor = Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface.ResourceDescriptor;
using SmuDescriptor = Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface.SmuDescriptor;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    /// <summary>
    /// The channels of an IV list sweep, one per unit text, each on a concrete unit or on a
    /// virtual unit named by its script.
    /// </summary>
    public class IvListSweepChannelDefinition
    {
        private readonly IvListSweepChannel[] channels;

        public IvListSweepChannelDefinition(params string[] units)
        {
            Throw.ForNull(units);

            channels = new IvListSweepChannel[units.Length];

            for (int i = 0; i < units.Length; i++)
            {
                channels[i] = new IvListSweepChannel();
                channels[i].UnitScript = units[i];
            }

            AssignChannels();
        }

        public int Count
        {
            get { return channels.Length; }
        }

        public IvListSweepChannel this[int index]
        {
            get { return channels[index]; }
        }

        public void AssignChannels()
        {
            for (int i = 0; i < channels.Length; i++)
            {
                channels[i].AssignUnit();
            }
        }
    }

    public class IvListSweepChannel
    {
        /// <summary>
        /// Non-null only while the unit is a pending script; a parsed unit always clears it.
        /// </summary>
        private string unitScript;
        private ResourceDescriptor unit;

        public ResourceDescriptor Unit
        {
            get { return unit; }
            set
            {
                unit = value;
                unitScript = null;
            }
        }

        public string UnitScript
        {
            get { return unitScript; }
            set
            {
                if (value == null || (value = value.Trim()).Length == 0)
                {
                    unitScript = null;
                    return;
                }

                try { Unit = SmuDescriptor.Parse(value); }
                catch (ArgumentException) { unitScript = value; }
            }
        }

        // A channel that holds a script gets a virtual unit of that text and keeps the script.
        internal void AssignUnit()
        {
            if (unitScript != null)
            {
                unit = SmuDescriptor.CreateVirtual(unitScript);
            }
        }
    }
}
