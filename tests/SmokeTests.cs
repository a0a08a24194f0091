using Xunit;
public class SmokeTests { [Fact] public void Builds() { Assert.NotNull(new Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo.WaitTimeScript()); } }
