/*
 * Read-only views of a function's metadata and a parameter's metadata, and two kinds of set
 * provider: an asynchronous one that returns KeyDescriptionTuple entries for the function being
 * filled in, and a synchronous one that returns typed value members.
 */
using System.Collections.Generic;
using Talrotro.FunctionBuilder.Common.Interfaces;
using Talrotro.FunctionBuilder.Common.Tuples;
using Talrotro.FunctionBuilder.Metadata.Data.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Elements.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Enumerations;

namespace Talrotro.FunctionBuilder.Metadata.Interfaces
{
    public interface IFunctionMetadata
    {
        string Id { get; }
        BbFunctionFlagsEnum BbFunctionFlags { get; }
    }

    public interface IParameterMetadata
    {
        string Id { get; }
        FbParameterTypeEnum FbParameterType { get; }
        ParameterSemanticsEnum ParameterSemantics { get; }
    }

    /// <summary>
    /// A service that offers the standard set of a parameter while the user fills in a function.
    /// </summary>
    public interface IStandardSetProviderAsyncService : IAsyncService<IFunctionData, object, IEnumerable<KeyDescriptionTuple>>
    {
    }

    public interface ISetProviderService<T>
    {
        /// <summary>
        /// functionData defaults to null, so a caller can ask for the set without a function in
        /// hand.
        /// </summary>
        IEnumerable<IParameterValueMember<T>> GetValuesOfSet(IFunctionData functionData = null);
    }
}
