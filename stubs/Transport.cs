// Stand-in for the instrument framework's parameter transport: a package is a plain list of
// key/index/value entries, and translations map one text to another.
using System.Collections.Generic;

namespace Agilent.B1500.Transport
{
    public interface IParameterPack
    {
        ParameterCollection Parameters { get; }
        void AddParameter(string key, int index, string value);
        void AddParameter(string key, int index, double value);
        void AddParameter(string key, int index, byte[] value);
    }

    public class ParameterPack : IParameterPack
    {
        private readonly ParameterCollection parameters = new ParameterCollection();
        public ParameterCollection Parameters { get { return parameters; } }
        public void AddParameter(string key, int index, string value) { parameters.Add(new Parameter(key, index, value)); }
        public void AddParameter(string key, int index, double value) { parameters.Add(new Parameter(key, index, value)); }
        public void AddParameter(string key, int index, byte[] value) { parameters.Add(new Parameter(key, index, value)); }
    }

    public class ParameterCollection
    {
        private readonly List<Parameter> items = new List<Parameter>();
        internal void Add(Parameter p) { items.Add(p); }
        public int Count { get { return items.Count; } }
        public Parameter this[int position] { get { return items[position]; } }
        public Parameter this[string key] { get { return this[key, 0]; } }
        public Parameter this[string key, int index] { get { return items.Find(p => p.Key == key && p.Index == index); } }
        public int[] IndicesOf(string key)
        {
            var positions = new List<int>();
            for (int i = 0; i < items.Count; i++) { if (items[i].Key == key) { positions.Add(i); } }
            return positions.ToArray();
        }
    }

    public class Parameter
    {
        public Parameter(string key, int index, object value) { Key = key; Index = index; Value = value; }
        public string Key { get; private set; }
        public int Index { get; private set; }
        public object Value { get; private set; }
        // Each form leaves the argument alone when the stored value is of another type.
        public void GetValue(ref string value) { if (Value is string) { value = (string)Value; } }
        public void GetValue(ref double value) { if (Value is double) { value = (double)Value; } }
        public void GetValue(ref byte[] value) { if (Value is byte[]) { value = (byte[])Value; } }
    }

    public interface ITranslation
    {
        string Translate(string from);
    }

    public class Translation : ITranslation
    {
        private readonly Dictionary<string, string> entries = new Dictionary<string, string>();
        public bool ContainsEntry(string from) { return entries.ContainsKey(from); }
        public void Enter(string from, string to) { entries[from] = to; }
        public string Translate(string from)
        {
            string to;
            return from != null && entries.TryGetValue(from, out to) ? to : from;
        }
    }

    public class TranslationSet
    {
        private readonly Dictionary<string, Translation> translations = new Dictionary<string, Translation>();
        // A key seen for the first time gets an empty translation, which leaves every text as it is.
        public Translation this[string key]
        {
            get
            {
                Translation t;
                if (!translations.TryGetValue(key, out t)) { translations[key] = t = new Translation(); }
                return t;
            }
        }
    }
}
