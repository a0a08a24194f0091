// Stand-in for the test-method framework's script errors: a script whose result is not of the kind asked for.
using System;

namespace Agilent.B1500.Test.Methods.ServiceInterface
{
    public class NonStringScriptException : Exception { public NonStringScriptException(string script) : base("Not a string script: " + script) { } }
    public class NonNumericScriptException : Exception { public NonNumericScriptException(string script) : base("Not a numeric script: " + script) { } }
    public class NonNumericVectorScriptException : Exception { public NonNumericVectorScriptException(string script) : base("Not a numeric vector script: " + script) { } }
    public class NonDescriptorScriptException : Exception { public NonDescriptorScriptException(string script) : base("Not a descriptor script: " + script) { } }
}
