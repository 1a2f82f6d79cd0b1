// Stand-ins for the editor host's own services, which it hands to the fields services through its
// Unity container: a logger, a worksheet of named cells, list searches, a security lookup and a
// function-parameters service. Each works from the small data it is given here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Talrotro.FunctionBuilder.Common.Async;
using Talrotro.FunctionBuilder.Common.Data;
using Talrotro.FunctionBuilder.Common.ExtensionMethods;
using Talrotro.FunctionBuilder.Common.Interfaces;
using Talrotro.FunctionBuilder.Common.Logging;
using Talrotro.FunctionBuilder.Common.Tuples;
using Talrotro.FunctionBuilder.Metadata.Data.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Parsers;
using Talrotro.FunctionBuilder.ParamsService;

namespace EditorHost
{
    /// <summary>
    /// The host's log, written to standard error.
    /// </summary>
    public class StderrLogger : IFbLogger
    {
        public ILogger GetLogger(object owner)
        {
            return new OwnerLogger(owner?.GetType().Name);
        }

        private class OwnerLogger : ILogger
        {
            private readonly string _owner;

            public OwnerLogger(string owner)
            {
                _owner = owner;
            }

            public void Info(string message)
            {
                Console.Error.WriteLine($"INFO {_owner}: {message}");
            }

            public void ErrorException(string message, Exception exception)
            {
                Console.Error.WriteLine($"ERROR {_owner}: {message}: {exception}");
            }
        }
    }

    /// <summary>
    /// The worksheet the user is editing: a cell address such as A1 or $B$2 is a reference to that cell's text.
    /// </summary>
    public class Worksheet : IExternalValueReferenceParser, IExternalValueService
    {
        private static readonly Regex CellAddress = new Regex(@"^\$?([A-Z]{1,3})\$?([0-9]+)$", RegexOptions.IgnoreCase);

        public Dictionary<string, string> Cells { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public bool GetIsExternalValueReference(string text)
        {
            return CellAddress.IsMatch(text.Trim());
        }

        public Task<IEnumerable<ExternalValue>> GetExternalValueAsync(IEnumerable<ExternalValue> externalValues)
        {
            IEnumerable<ExternalValue> resolved = externalValues.Select(ev =>
            {
                var address = CellAddress.Match(ev.TextValue.Trim());
                Cells.TryGetValue(address.Groups[1].Value + address.Groups[2].Value, out var text);
                return new ExternalValue {IsValueLiteral = ev.IsValueLiteral, TextValue = ev.TextValue, ResolvedValue = text};
            }).ToList();
            return Task.FromResult(resolved);
        }
    }

    /// <summary>
    /// A search over a fixed list: key or description containing the text, ignoring case. An entry
    /// tagged with a chain type is kept only when a targeted "ChainType" filter names it or there is none.
    /// </summary>
    public class ListSearchService : ISearchService
    {
        private readonly (string Key, string Description, string ChainType)[] _entries;

        public ListSearchService(params (string Key, string Description, string ChainType)[] entries)
        {
            _entries = entries;
        }

        public IEnumerable<KeyDescriptionTuple> GetMatchingEntries(string searchString, int maxResults, Dictionary<string, object> targetedFilter = null)
        {
            object chainType = null;
            targetedFilter?.TryGetValue("ChainType", out chainType);
            return _entries
                .Where(e => string.IsNullOrEmpty(searchString) || e.Key.Contains(searchString, StringComparison.OrdinalIgnoreCase) ||
                            e.Description.Contains(searchString, StringComparison.OrdinalIgnoreCase))
                .Where(e => e.ChainType == null || chainType == null || e.ChainType.Equals(chainType as string, StringComparison.OrdinalIgnoreCase))
                .Take(maxResults)
                .Select(e => new KeyDescriptionTuple {Key = e.Key, Description = e.Description})
                .ToList();
        }
    }

    /// <summary>
    /// The security lookup: the tickers of the securities that the text names by ticker or identifier.
    /// </summary>
    public class MarketSectorLookup : IStandardSetProviderAsyncService
    {
        private static readonly (string Ticker, string[] Identifiers)[] Securities =
        {
            ("IBM US Equity", new[] {"US4592001014", "459200101", "2005973", "BBG000BLNNH6"}),
            ("VOD LN Equity", new[] {"GB00BH4HKS39", "BH4HKS3"}),
            ("T 4 1/2 11/15/33 Govt", new[] {"US91282CJJ18", "91282CJJ1", "BMTWQF4"}),
            ("NYC 5 08/01/35 Muni", new[] {"64966QAA8"}),
            ("ACME 5 01/15/30 Corp", new[] {"XS0123456789", "012345678"}),
            ("ACME 5 01/15/30 REGS Corp", new[] {"XS0123456790", "012345678"})
        };

        public IAsyncResult BeginGetValuesOfSet(IFunctionData functionData = null, object additionalInformation = null)
        {
            var text = (functionData?.CurrentParameterValue as string ?? string.Empty).Trim();
            var matches = Securities
                .Where(s => s.Ticker.Equals(text, StringComparison.OrdinalIgnoreCase) ||
                            s.Identifiers.Any(id => id.Equals(text, StringComparison.OrdinalIgnoreCase)))
                .Select(s => new KeyDescriptionTuple {Key = s.Ticker, Description = s.Ticker})
                .ToList();
            return GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>.CreateImmediateResult(functionData, matches);
        }

        public IEnumerable<KeyDescriptionTuple> EndGetValuesOfSet(IAsyncResult asyncResult)
        {
            return ((GenericAsyncResult<IEnumerable<KeyDescriptionTuple>>)asyncResult).Result;
        }
    }

    /// <summary>
    /// The parameters of the BView.stk function for a deal, by the deal's object id.
    /// </summary>
    public class BViewParametersService : IFunctionParamsService
    {
        private static readonly Dictionary<string, FunctionParameter[]> ParametersByObjectId = new Dictionary<string, FunctionParameter[]>(StringComparer.OrdinalIgnoreCase)
        {
            {"SL5Q3637", new[] {Parameter("NPV", "Net Present Value"), Parameter("PV01", "Present Value of a Basis Point"), Parameter("ACCRUED", "Accrued Interest")}},
            {"SL5Q3640", new[] {Parameter("NPV", "Net Present Value"), Parameter("VEGA", "Vega")}}
        };

        public Task<IEnumerable<FunctionParameter>> PromiseGetFunctionParameters(string functionName, string securities)
        {
            ParametersByObjectId.TryGetValue(securities.Trim(), out var parameters);
            return Task.FromResult<IEnumerable<FunctionParameter>>(parameters ?? new FunctionParameter[0]);
        }

        private static FunctionParameter Parameter(string name, string shortDescription)
        {
            return new FunctionParameter {Name = name, ShortDescription = shortDescription};
        }
    }
}
