/*
 * Describes a list sweep whose Sources table, Compliance and PowerCompliance can each be fixed
 * values or script strings. A fixed Sources list is packed as row 0 of the table: the double[] is
 * serialized with BinaryFormatter, zipped into one entry named after its key, and stored as a byte
 * array. Unpack reverses this and uses a binder that refuses any other type name.
 * PowerComplianceScript goes through a parsing setter, so only text the parser rejects is kept as
 * a script. Evaluate fills values from scripts through the base properties, so the scripts remain.
 * Keys start with the overridable KeyPrefix, and Pack and Unpack must see the same prefix.
 */
using System;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.TelbeTo.Intrinsics;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives.ServiceInterface;
using Agilent.B1500.Test.Methods.PrimitiveTest.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Generic.Primitives.ServiceInterface;
using Agilent.B1500.Instrumentation.Models.Spa.Primitives;
using Agilent.B1500.DataModels;
using Agilent.B1500.Test.Methods.ServiceInterface;
using Agilent.B1500.Test.Methods;
using Agilent.B1500.Transport;
using System.IO;

namespace Agilent.B1500.Test.Methods.PrimitiveTest.TelbeTo
{
    public class SmuIListSweepScript
        : SmuIListSweepSetup, ISmuIListSweepScript, IScript, IPackableItem
    {
        #region 構築/破棄

        /// <summary>
        /// Starts from a null setup context and a virtual SMU descriptor, with no scripts.
        /// </summary>
        public SmuIListSweepScript()
            : base(new NullSetupContext(), SmuDescriptor.CreateVirtual())
        {
            sourcesScript = null;
            complianceScript = null;
            powerComplianceScript = null;
        }

        /// <summary>
        /// Copy constructor for Clone; the three script strings are copied and the table and values
        /// are left to the base.
        /// </summary>
        protected SmuIListSweepScript(SmuIListSweepScript x) : base(x)
        {
            sourcesScript = x.sourcesScript;
            complianceScript = x.complianceScript;
            powerComplianceScript = x.powerComplianceScript;
        }

        #endregion

        #region プロパティ

        private string sourcesScript;
        public override QualifiedDoubleTable Sources
        {
            get { return base.Sources; }
            // A fixed table replaces any Sources script.
            set { base.Sources = value; SourcesScript = null; }
        }
        public string SourcesScript
        {
            get { return sourcesScript; }
            set { sourcesScript = value; }
        }

        private string complianceScript;
        public override IQualifiedDouble Compliance
        {
            get { return base.Compliance; }
            // A fixed Compliance replaces any Compliance script.
            set { base.Compliance = value; ComplianceScript = null; }
        }
        public string ComplianceScript
        {
            get { return complianceScript; }
            set { complianceScript = value; }
        }

        private string powerComplianceScript;
        public override IQualifiedDouble PowerCompliance
        {
            get { return base.PowerCompliance; }
            // Passing null to the filtering setter leaves powerComplianceScript null whether
            // ParseAsPowerCompliance accepts null or rejects it with ArgumentException.
            set { base.PowerCompliance = value; PowerComplianceScript = null; }
        }
        /// <summary>
        /// A value that ParseAsPowerCompliance accepts is applied as a fixed value and clears any
        /// earlier script; only text that makes it throw ArgumentException is kept as a script.
        /// </summary>
        public string PowerComplianceScript
        {
            get { return powerComplianceScript; }
            set
            {
                try
                {
                    ParseAsPowerCompliance(value);
                    powerComplianceScript = null;
                }
                catch (ArgumentException)
                {
                    powerComplianceScript = value;
                }
            }
        }

        /// <summary>
        /// Start of every parameter key and of the zip entry name.
        /// </summary>
        protected virtual string KeyPrefix { get { return "Measurement.Primary."; } }

        #endregion

        #region ICloneable メンバ
        public override object Clone()
        {
            return new SmuIListSweepScript(this);
        }
        #endregion

        #region IScript メンバ

        public void Evaluate(IScriptContext context)
        {
            Throw.ForNull(context);

            // If the Sources script throws, the compliance scripts are not evaluated.
            EvaluateSourcesScript(context);
            EvaluateComplianceScript(context);
            EvaluatePowerComplianceScript(context);
        }

        #endregion

        #region IPackableItem メンバ

        public void Pack(IParameterPack package, int index)
        {
            Throw.ForNull(package);

            // Script text is stored as a string, while fixed values are stored as a byte array;
            // Unpack tells them apart by trying a string read first.
            if (SourcesScript != null)
            {
                package.AddParameter(
                    KeyPrefix + "Sources",
                    index, SourcesScript);
            }
            else
            {
                using (MemoryStream raw = new MemoryStream())
                {
                    using (MemoryStream serialized = new MemoryStream())
                    {
                        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter f
                            = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                        // Only row 0 of the table is packed; any further rows are not stored.
                        double[] values = Sources[0];
                        f.Serialize(serialized, values);

                        // After Serialize the stream sits at its end, so it is rewound for the
                        // compressor to read the data.
                        serialized.Position = 0;
                        var compressor = new Agilent.B1500.Compression.Zip.ZipCompressor();
                        // The entry name equals the parameter key, and Unpack looks up the entry
                        // by that same name.
                        compressor.Compress(serialized, raw,
                            KeyPrefix + "Sources");
                    }

                    package.AddParameter(
                        KeyPrefix + "Sources",
                        index, raw.ToArray());
                }
            }

            if (ComplianceScript != null)
            {
                package.AddParameter(
                    KeyPrefix + "Compliance",
                    index, ComplianceScript);
            }
            else
            {
                package.AddParameter(
                    KeyPrefix + "Compliance",
                    index, Compliance.Value);
            }

            // Non-null only for text that ParseAsPowerCompliance rejected; parsable text was
            // applied as the value.
            if (PowerComplianceScript != null)
            {
                package.AddParameter(
                    KeyPrefix + "PowerCompliance",
                    index, PowerComplianceScript);
            }
            else
            {
                package.AddParameter(
                    KeyPrefix + "PowerCompliance",
                    index, PowerCompliance.Value);
            }
        }

        public void Unpack(IParameterPack package, int index)
        {
            Throw.ForNull(package);

            Parameter p;
            string stringValue;
            double dblValue;
            byte[] byteArrayValue;

            // A missing key leaves Sources and its script unchanged.
            p = package.Parameters[
                KeyPrefix + "Sources", index];
            if (p != null)
            {
                stringValue = null;
                // A string result means a script was packed; otherwise the parameter holds the
                // zipped bytes.
                p.GetValue(ref stringValue);

                if (stringValue != null)
                {
                    // Only the script is stored; the Sources table keeps its old contents until
                    // Evaluate.
                    SourcesScript = stringValue;
                }
                else
                {
                    byteArrayValue = new byte[0];
                    p.GetValue(ref byteArrayValue);

                    // This reverses Pack: unzip the entry named by the key, then deserialize.
                    using (MemoryStream raw = new MemoryStream(byteArrayValue))
                    {
                        using (MemoryStream deserialized = new MemoryStream())
                        {
                            var compressor = new Agilent.B1500.Compression.Zip.ZipCompressor();
                            compressor.Decompress(raw,
                                KeyPrefix + "Sources",
                                deserialized);

                            // Rewound after decompression so deserialization starts at the first
                            // byte.
                            deserialized.Position = 0;
                            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter f
                                = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                            // The binder turns any type name other than double[] into a
                            // SerializationException instead of loading it.
                            f.Binder = new DoubleArrayBinder();
                            double[] values = (double[])f.Deserialize(deserialized);

                            // The table is rebuilt with the list as its one row, and the setter
                            // clears SourcesScript.
                            Sources = new QualifiedDoubleTable(values, new QualifiedDouble());
                        }
                    }
                }
            }

            p = package.Parameters[
                KeyPrefix + "Compliance", index];
            if (p != null)
            {
                stringValue = null;
                p.GetValue(ref stringValue);

                if (stringValue != null)
                {
                    ComplianceScript = stringValue;
                }
                else
                {
                    // Preloaded with the current value, so it stays as it is if GetValue does not
                    // write the ref.
                    dblValue = Compliance.Value;
                    p.GetValue(ref dblValue);
                    Compliance = new FullScaleQualifiedDouble(dblValue);
                }
            }

            p = package.Parameters[
                KeyPrefix + "PowerCompliance", index];
            if (p != null)
            {
                stringValue = null;
                p.GetValue(ref stringValue);

                if (stringValue != null)
                {
                    // This goes through the filtering setter, so a stored text that parses as a
                    // power compliance value is applied as the value, not kept as a script.
                    PowerComplianceScript = stringValue;
                }
                else
                {
                    // Same fallback as Compliance: the stored number becomes a fixed
                    // PowerCompliance, which also clears its script.
                    dblValue = PowerCompliance.Value;
                    p.GetValue(ref dblValue);
                    PowerCompliance = new FullScaleQualifiedDouble(dblValue);
                }
            }
        }

        #endregion

        #region その他のメソッド

        /// <summary>
        /// Matches only on the full type name and ignores the assembly name.
        /// </summary>
        private sealed class DoubleArrayBinder : System.Runtime.Serialization.SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(double[]).FullName)
                    return typeof(double[]);

                throw new System.Runtime.Serialization.SerializationException(
                    "Unexpected type in sources data: " + typeName);
            }
        }

        /// <summary>
        /// Keeps only the numbers from the evaluated vector. For example, a first vector holding
        /// 0.1, 0.2 and 0.3 becomes a one-row table {0.1, 0.2, 0.3}.
        /// </summary>
        private QualifiedDoubleTable Convert(IQualifiedDoubleVectorCollection source)
        {
            return new QualifiedDoubleTable(
                        GetDoubleArray(source), new QualifiedDouble());
        }

        private double[] GetDoubleArray(IQualifiedDoubleVectorCollection source)
        {
            // Only the first vector of the collection is used; any others are ignored.
            var array = source[0];
            var result = new double[array.Length];
            for (int i = 0; i < result.Length; i++)
            {
                // Only each element's Value is kept; its other qualified-double data is dropped.
                result[i] = array[i].Value;
            }
            return result;
        }

        private void EvaluateSourcesScript(IScriptContext context)
        {
            if (sourcesScript == null)
                return;

            try
            {
                // Writes through base.Sources so sourcesScript is kept. A
                // NonNumericVectorScriptException or any other exception reaches the caller.
                base.Sources = Convert(context.EvaluateAsNumericVector(sourcesScript));
            }
            catch (NonNumericVectorScriptException)
            {
                throw;
            }
        }

        private void EvaluateComplianceScript(IScriptContext context)
        {
            if (complianceScript == null)
                return;

            try
            {
                // Writes through base.Compliance so complianceScript is kept for later
                // evaluations.
                base.Compliance = context.EvaluateAsNumeric(complianceScript);
            }
            catch (NonNumericScriptException)
            {
                throw;
            }
        }

        private void EvaluatePowerComplianceScript(IScriptContext context)
        {
            if (powerComplianceScript == null)
                return;

            try
            {
                // Writes through base, which keeps the script and does not pass the result through
                // ParseAsPowerCompliance.
                base.PowerCompliance = context.EvaluateAsNumeric(powerComplianceScript);
            }
            catch (NonNumericScriptException)
            {
                throw;
            }
        }

        #endregion
    }

}
