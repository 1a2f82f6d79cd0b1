namespace Talrotro.FunctionBuilder.Metadata.Parsers
{
    public interface IExternalValueReferenceParser
    {
        /// <summary>
        /// True when the text refers to a value held elsewhere, such as a worksheet cell.
        /// </summary>
        bool GetIsExternalValueReference(string text);
    }
}
