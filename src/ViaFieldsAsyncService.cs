/*
 * Offers a fixed set of four currencies as choices, leaving out any currency already named in the
 * function's CurrencyPair parameter. The work runs on a delegate through the Begin/End
 * asynchronous pattern. BeginGetValuesOfSet invokes GetValuesOfSet in the background and stores
 * the delegate as the async state. EndGetValuesOfSet reads that delegate back to collect the
 * result, so it must receive the IAsyncResult that BeginGetValuesOfSet returned.
 */
using System;
using System.Collections.Generic;
using Talrotro.FunctionBuilder.Common.Tuples;
using Talrotro.FunctionBuilder.Metadata.Data.Interfaces;
using System.Linq;
using Talrotro.FunctionBuilder.Common.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Interfaces;
using Talrotro.FunctionBuilder.Metadata.Elements.Interfaces;

namespace Talrotro.FunctionBuilder.FieldsService
{
    public class ViaFieldsAsyncService :
    IStandardSetProviderAsyncService,
    IAsyncService<IFunctionData, object, IEnumerable<KeyDescriptionTuple>>
    {
        /// <summary>
        /// Each tuple pairs a three-letter code (Item1) with its display name (Item2). Results
        /// follow this order.
        /// </summary>
        private static readonly Tuple<string, string>[] ViaCurrencies = new[]
        {
            new Tuple<string, string>("USD","US Dollar"),
            new Tuple<string, string>("EUR","Euro"),
            new Tuple<string, string>("GBP","British Pound"),
            new Tuple<string, string>("JPY","Japanese Yen")
        };

        /// <summary>
        /// Starts an asynchronous operation for getting the values of the standard set of a standard field
        /// </summary>
        public IAsyncResult BeginGetValuesOfSet(IFunctionData functionData = null, object additionalInformation = null)
        {
            Func<IFunctionData, IEnumerable<KeyDescriptionTuple>> getValuesDelegate = this.GetValuesOfSet;
            // additionalInformation is not passed on. The delegate itself is the state object, so
            // that EndGetValuesOfSet can find it.
            return getValuesDelegate.BeginInvoke(functionData, null, getValuesDelegate);
        }

        /// <summary>
        /// Ends an asynchronous operation for getting the values of the standard set of a standard field
        /// </summary>
        public IEnumerable<KeyDescriptionTuple> EndGetValuesOfSet(IAsyncResult asyncResult)
        {
            // ReSharper disable once AsIsOfCanBeReplacedWithCast
            Func<IFunctionData, IEnumerable<KeyDescriptionTuple>> asyncResultAsDelegate = asyncResult.AsyncState as Func<IFunctionData, IEnumerable<KeyDescriptionTuple>>;
            // An IAsyncResult whose state is not this delegate type yields an empty result instead
            // of an exception.
            if (asyncResultAsDelegate == null)
            {
                return new KeyDescriptionTuple[] { };
            }
            return asyncResultAsDelegate.EndInvoke(asyncResult);
        }

        private IEnumerable<KeyDescriptionTuple> GetValuesOfSet(IFunctionData functionData = null)
        {
            List<string> crossCurrencies = this.GetCrossCurrencies(functionData).ToList();
            // The cross currencies are read at once, but the tuples are built only when the caller
            // enumerates the result. Example: a CurrencyPair of "eurusd" excludes EUR and USD,
            // leaving GBP and JPY.
            return ViaCurrencies.Where(vc => !crossCurrencies.Contains(vc.Item1)).Select(vc=>new KeyDescriptionTuple
                                                                     {
                                                                         Key=vc.Item1
                                                                         ,Description = vc.Item2
                                                                         ,ExtendedDescription = vc.Item2
                                                                         ,Action=KeyDescriptionActionEnum.TargetEndPoint
                                                                     });
        }

        private IEnumerable<string> GetCrossCurrencies(IFunctionData functionData)
        {
            List<string> crossCurrencies = new List<string>();
            // Without function data nothing is excluded, so all four currencies are offered.
            if (functionData == null)
            {
                return crossCurrencies.AsEnumerable();
            }
            // The parameter is matched by its metadata Id, ignoring case, so "currencypair" also
            // matches.
            var parameter = functionData.Parameters.Keys.FirstOrDefault(pmd => string.Equals("CurrencyPair", pmd.Id, StringComparison.InvariantCultureIgnoreCase));
            if (parameter != null)
            {
                var parameterData = functionData.Parameters[parameter];
                if (parameterData.Values.Any())
                {
                    var param = parameterData.Values.First().StringValue;
                    // A value shorter than three characters after trimming adds nothing. A value
                    // of three to five characters adds only its first code; for example, " gbp "
                    // adds GBP. Six or more characters add the first two three-letter codes and
                    // ignore the rest, so "USDJPY Curncy" adds USD and JPY.
                    if (!string.IsNullOrWhiteSpace(param) && param.Trim().Length >= 3)
                    {
                        param = param.Trim();
                        crossCurrencies.Add(param.Substring(0, 3).ToUpper());
                        if (param.Length >= 6)
                        {
                            crossCurrencies.Add(param.Substring(3, 3).ToUpper());
                        }
                    }
                }
            }
            return crossCurrencies.AsEnumerable();
        }
    }
}
