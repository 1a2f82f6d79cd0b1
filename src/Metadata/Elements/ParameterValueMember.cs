/*
 * A settable value with its description, one member of a parameter's value set.
 */
using Talrotro.FunctionBuilder.Metadata.Elements.Interfaces;

namespace Talrotro.FunctionBuilder.Metadata.Elements
{
    public class ParameterValueMember<T> : IParameterValueMember<T>
    {
        public T Value { get; set; }
        public string Description { get; set; }
    }
}
