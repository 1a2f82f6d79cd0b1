/*
 * Settable implementations of the function-data interfaces: a function's metadata, its parameters
 * keyed by their metadata, and each parameter's values. TryGetParameterValue finds a parameter by
 * its semantics and reads its values as strings.
 */
using System.Collections.Generic;
using System.Linq;
using Talrotro.FunctionBuilder.Metadata.Data.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Enumerations;
using Talrotro.FunctionBuilder.Metadata.Interfaces;

namespace Talrotro.FunctionBuilder.Metadata.Data
{
    public class FunctionData : IFunctionData
    {
        public IFunctionMetadata FunctionMetadata { get; set; }
        public IDictionary<IParameterMetadata, IParameterData> Parameters { get; set; } = new Dictionary<IParameterMetadata, IParameterData>();
        public object CurrentParameterValue { get; set; }
        public IParameterMetadata CurrentParameter { get; set; }

        public IFunctionData Clone()
        {
            // MemberwiseClone is shallow, so the copy shares the Parameters dictionary and the
            // metadata objects with this one. Only properties reassigned on the copy stay
            // separate.
            return (FunctionData)MemberwiseClone();
        }

        public bool TryGetParameterValue(ParameterSemanticsEnum semantics, out IEnumerable<string> values)
        {
            // Takes the first parameter with the matching semantics in the dictionary's
            // enumeration order. When there is no match, values is null and the method returns
            // false.
            var parameter = Parameters.Keys.FirstOrDefault(p => p.ParameterSemantics == semantics);
            values = parameter != null ? Parameters[parameter].Values.Select(v => v.StringValue).ToList() : null;
            return parameter != null;
        }
    }

    public class FunctionMetadata : IFunctionMetadata
    {
        public string Id { get; set; }
        public BbFunctionFlagsEnum BbFunctionFlags { get; set; }
    }

    public class ParameterMetadata : IParameterMetadata
    {
        public string Id { get; set; }
        public FbParameterTypeEnum FbParameterType { get; set; }
        public ParameterSemanticsEnum ParameterSemantics { get; set; }
    }

    public class ParameterData : IParameterData
    {
        public IEnumerable<IParameterValueData> Values { get; set; } = new IParameterValueData[0];
    }

    public class ParameterValueData : IParameterValueData
    {
        public string StringValue { get; set; }
        public IEnumerable<string> ExternalValue { get; set; } = new string[0];
    }
}
