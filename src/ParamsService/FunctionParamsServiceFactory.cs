using System.Collections.Generic;
using System.Threading.Tasks;
using Unity;

namespace Talrotro.FunctionBuilder.ParamsService
{
    /// <summary>
    /// Gives the parameters of a function for the given securities.
    /// </summary>
    public interface IFunctionParamsService
    {
        Task<IEnumerable<FunctionParameter>> PromiseGetFunctionParameters(string functionName, string securities);
    }

    public static class FunctionParamsServiceFactory
    {
        /// <summary>
        /// The parameters service that the container holds under the function's name.
        /// </summary>
        public static IFunctionParamsService Create(string functionName, IUnityContainer container)
        {
            return container.Resolve<IFunctionParamsService>(functionName);
        }
    }
}
