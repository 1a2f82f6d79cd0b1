using System.Collections.Generic;
using Talrotro.FunctionBuilder.Metadata.Enumerations;
using Talrotro.FunctionBuilder.Metadata.Interfaces;

namespace Talrotro.FunctionBuilder.Metadata.Data.Interfaces
{
    /// <summary>
    /// A function as the user is filling it in: its metadata, the parameters given so far and
    /// the parameter being edited.
    /// </summary>
    public interface IFunctionData
    {
        IFunctionMetadata FunctionMetadata { get; }
        IDictionary<IParameterMetadata, IParameterData> Parameters { get; }
        object CurrentParameterValue { get; set; }
        IParameterMetadata CurrentParameter { get; }

        /// <summary>
        /// A copy whose CurrentParameterValue can be set without touching this one.
        /// </summary>
        IFunctionData Clone();

        /// <summary>
        /// The string values of the parameter with that semantics; false when there is none.
        /// </summary>
        bool TryGetParameterValue(ParameterSemanticsEnum semantics, out IEnumerable<string> values);
    }

    public interface IParameterData
    {
        IEnumerable<IParameterValueData> Values { get; }
    }

    public interface IParameterValueData
    {
        string StringValue { get; }
        IEnumerable<string> ExternalValue { get; }
    }
}
