/*
 * A function parameter's name with its short description.
 */
namespace Talrotro.FunctionBuilder.ParamsService
{
    public class FunctionParameter
    {
        public string Name { get; set; }
        public string ShortDescription { get; set; }
    }
}
