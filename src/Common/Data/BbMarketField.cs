using System.Collections.Generic;
using Talrotro.FunctionBuilder.Common.Enumerations;

namespace Talrotro.FunctionBuilder.Common.Data
{
    /// <summary>
    /// A field of a market as the default-fields cache files hold it.
    /// </summary>
    public class BbMarketField
    {
        public MarketEnum Market { get; set; }
        public string Mnemonic { get; set; }
        public string Description { get; set; }
        public string ExtendedDescription { get; set; }
        public List<BbApiDataSource> DataSources { get; set; } = new List<BbApiDataSource>();
    }
}
