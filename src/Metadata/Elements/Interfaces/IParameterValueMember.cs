namespace Talrotro.FunctionBuilder.Metadata.Elements.Interfaces
{
    /// <summary>
    /// A member of a parameter's set of values: the value and its description.
    /// </summary>
    public interface IParameterValueMember<T>
    {
        T Value { get; }
        string Description { get; }
    }
}
