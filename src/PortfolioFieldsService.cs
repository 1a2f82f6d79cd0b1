using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Talrotro.FunctionBuilder.Common.Tuples;
using Talrotro.FunctionBuilder.Metadata.Data.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Interfaces;
using Unity;

namespace Talrotro.FunctionBuilder.FieldsService
{
    /// <summary>
    /// A framework service that can be wired up in the editor host as a persona service and that returns function fields for portfolio functions.
    /// </summary>
    public class PortfolioFieldsService
    {
        /// <summary>
        /// Synchronously call to get function fields for portfolio functions.
        /// </summary>
        /// <returns>An enumeration of KeyDescriptionTuples where the Key property is the field id, and the Description property is the field description or the field full display name. The enumeration should place the fields in the order they should be sorted for display.</returns>
        public IEnumerable<KeyDescriptionTuple> GetValuesOfSet()
        {
#if DEBUG
            Debug.WriteLine("PortfolioFieldsService.GetValuesOfSet");
#endif
            return new[]
            {
                new KeyDescriptionTuple {Key = "PORTFOLIO_MPOSITION", Description = "Portfolio Members' Position", Header = "COMMONLY USED FIELDS"},
                new KeyDescriptionTuple {Key = "PORTFOLIO_DATA", Description = "Portfolio Data" },
                new KeyDescriptionTuple {Key = "PORTFOLIO_MWEIGHT", Description = "Portfolio Members' Weight" },
                new KeyDescriptionTuple {Key = "PORTFOLIO_MEMBERS", Description = "Portfolio Members" }
            };
        }
    }
}
