/*
 * Checks that two services tailor their offered keys to the input: the BDS service picks bulk
 * fields by a security's market, and the Via service lists currencies outside a currency pair.
 */
using System.Linq;
using EditorHost;
using Talrotro.FunctionBuilder.FieldsService;
using Xunit;

namespace FieldsService.Tests
{
    public class StandaloneServicesTests
    {
        /// <summary>
        /// An empty or suffix-less security gets the equity fields, and the money-market security
        /// gets none.
        /// </summary>
        [Theory]
        [InlineData("SPX Index", "INDX_MEMBERS,INDX_MWEIGHT")]
        [InlineData("T 4 1/2 11/15/33 govt", "DES_CASH_FLOW,PARTIAL_DURATIONS_AS_OF")]
        [InlineData("NYC 5 08/01/35 Muni", "LEI_REGISTRATION_ADDRESS")]
        [InlineData("IBM US Equity", "TALROTRO_PEERS,PCT_GEO_OWNERSHIP")]
        [InlineData("IBM US", "TALROTRO_PEERS,PCT_GEO_OWNERSHIP")]
        [InlineData("", "TALROTRO_PEERS,PCT_GEO_OWNERSHIP")]
        [InlineData("USD M-Mkt", "")]
        public void BdsOffersTheBulkFieldsOfTheSecuritysMarket(string security, string expectedKeys)
        {
            var fields = new BDSFunctionFieldsService().GetValuesOfSet(security).ToList();

            Assert.Equal(expectedKeys, string.Join(",", fields.Select(f => f.Key)));
            // Only the first field carries the header and the rest are null; with no fields, both
            // sequences are empty.
            Assert.Equal(fields.Select((f, i) => i == 0 ? "COMMONLY USED FIELDS" : null), fields.Select(f => f.Header));
        }

        /// <summary>
        /// Case and surrounding spaces are ignored, so " gbp " drops only GBP; "EU" or a Security
        /// parameter drops nothing.
        /// </summary>
        [Theory]
        [InlineData("CurrencyPair=EURUSD", "GBP,JPY")]
        [InlineData("CurrencyPair= gbp ", "USD,EUR,JPY")]
        [InlineData("CurrencyPair=EU", "USD,EUR,GBP,JPY")]
        [InlineData("Security=EURUSD Curncy", "USD,EUR,GBP,JPY")]
        public void ViaOffersTheCurrenciesOutsideThePair(string parameter, string expectedKeys)
        {
            var service = new ViaFieldsAsyncService();
            var functionData = HostWiring.CreateFunctionData("FXFWD", new[] {parameter});

            // End receives the handle that Begin returned.
            var currencies = service.EndGetValuesOfSet(service.BeginGetValuesOfSet(functionData));

            Assert.Equal(expectedKeys, string.Join(",", currencies.Select(c => c.Key)));
        }
    }
}
