/*
 * Supplies the fixed list of intraday tick event types a user can pick: ask and bid prices and
 * yields, best quotes, mid, settle and trade ticks. Only the first entry carries the "INTRADAY
 * TICK FIELDS" header, which labels the group.
 */
using System.Collections.Generic;
using System.Linq;
using Talrotro.FunctionBuilder.Common.Tuples;

namespace Talrotro.FunctionBuilder.FieldsService
{
    public class IntradayTickFieldsService
    {
        /// <summary>
        /// Each call builds a new list. Entries keep the order written below, which is alphabetical
        /// by key.
        /// </summary>
        public IEnumerable<KeyDescriptionTuple> GetValuesOfSet()
        {
            List<KeyDescriptionTuple> fieldInfoList = new List<KeyDescriptionTuple>();
            fieldInfoList.AddRange(new[]{
                new KeyDescriptionTuple{Key="ASK",Description="Ask Price - Realtime",Header = "INTRADAY TICK FIELDS"},
                new KeyDescriptionTuple{Key="ASK_YIELD",Description="Ask Yield"},
                new KeyDescriptionTuple{Key="AT_TRADE",Description="Automatic trade tick (AT) for London Sets stocks."},
                new KeyDescriptionTuple{Key="BEST_ASK",Description="Best Ask"},
                new KeyDescriptionTuple{Key="BEST_BID",Description="Best Bid"},
                new KeyDescriptionTuple{Key="BID",Description="Bid Price - Realtime"},
                new KeyDescriptionTuple{Key="BID_YIELD",Description="Bid Yield"},
                new KeyDescriptionTuple{Key="MID",Description="Mid Price"},
                new KeyDescriptionTuple{Key="SETTLE",Description="Settle Price"},
                new KeyDescriptionTuple{Key="TRADE",Description="Trade Tick"}
            });
            return fieldInfoList.AsEnumerable();
        }
    }
}
