namespace Talrotro.FunctionBuilder.Common.Data
{
    /// <summary>
    /// A value given as text, a literal or a reference, with what it resolves to.
    /// </summary>
    public class ExternalValue
    {
        public bool IsValueLiteral { get; set; }
        public string TextValue { get; set; }
        public string ResolvedValue { get; set; }
    }
}
