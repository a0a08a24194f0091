/*
 * Checks that IvListSweepChannelUnitBypass, while it lives, gives each channel named by a concrete
 * unit a virtual unit made from a script text and records the concrete-to-virtual mapping in its
 * Translation. Disposing it is expected to restore the concrete units and null the scripts, while
 * a channel that was scripted from the start stays unchanged throughout.
 */
using System;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo;
using Xunit;

public class ChannelBypassTests
{
    [Fact]
    public void BypassStandsInForConcreteUnitsUntilDisposed()
    {
        // "SMU1" and "SMU2" are concrete units, and "gate" is expected to be held as a script with
        // a virtual unit.
        var definition = new IvListSweepChannelDefinition("SMU1", "SMU2", "gate");

        using (var bypass = new IvListSweepChannelUnitBypass(definition))
        {
            // For i = 0, channel 0's Unit must equal CreateVirtual of its UnitScript, and
            // Translate("SMU1") must give that Unit's text.
            for (int i = 0; i < 2; i++)
            {
                var channel = definition[i];
                Assert.NotNull(channel.UnitScript);
                Assert.Equal(SmuDescriptor.CreateVirtual(channel.UnitScript), channel.Unit);
                Assert.Equal(channel.Unit.ToString(), bypass.Translation.Translate("SMU" + (i + 1)));
            }
            Assert.NotEqual(definition[0].Unit, definition[1].Unit);
            Assert.Equal("gate", definition[2].UnitScript);
            Assert.Equal(SmuDescriptor.CreateVirtual("gate"), definition[2].Unit);
        }

        Assert.Equal(SmuDescriptor.Parse("SMU1"), definition[0].Unit);
        Assert.Equal(SmuDescriptor.Parse("SMU2"), definition[1].Unit);
        Assert.Null(definition[0].UnitScript);
        Assert.Null(definition[1].UnitScript);
        Assert.Equal("gate", definition[2].UnitScript);
        Assert.Equal(SmuDescriptor.CreateVirtual("gate"), definition[2].Unit);
    }

    [Fact]
    public void TwoChannelsOnOneUnitMapOnceAndComeBack()
    {
        // Both channels name SMU1, so the translation can hold only one entry for it, which must
        // match channel 0's virtual unit.
        var definition = new IvListSweepChannelDefinition("SMU1", "SMU1");

        using (var bypass = new IvListSweepChannelUnitBypass(definition))
        {
            Assert.Equal(definition[0].Unit.ToString(), bypass.Translation.Translate("SMU1"));
            Assert.NotEqual(SmuDescriptor.Parse("SMU1"), definition[1].Unit);
        }

        Assert.Equal(SmuDescriptor.Parse("SMU1"), definition[0].Unit);
        Assert.Equal(SmuDescriptor.Parse("SMU1"), definition[1].Unit);
        Assert.Null(definition[1].UnitScript);
    }

    [Fact]
    public void NullDefinitionThrows()
    {
        // The constructor must reject a null definition before touching any channel.
        Assert.Throws<ArgumentNullException>(() => new IvListSweepChannelUnitBypass(null));
    }
}
