/*
 * Supplies the fixed set of intraday bar fields: open, high, low, last price, tick count, volume
 * and value. Only the first entry carries the "BAR FIELDS" header, which labels the whole group.
 */
using System.Collections.Generic;
using System.Linq;
using Talrotro.FunctionBuilder.Common.Tuples;

namespace Talrotro.FunctionBuilder.FieldsService
{
    public class BarTypeFieldsService
    {
        /// <summary>
        /// Takes no input. Each call builds a new list with the entries in the order written below.
        /// </summary>
        public IEnumerable<KeyDescriptionTuple> GetValuesOfSet()
        {
            List<KeyDescriptionTuple> fieldInfoList = new List<KeyDescriptionTuple>();
            fieldInfoList.AddRange(new[]{
                new KeyDescriptionTuple{Key="OPEN",Description="Open Price",Header="BAR FIELDS"},
                new KeyDescriptionTuple{Key="HIGH",Description="High Price"},
                new KeyDescriptionTuple{Key="LOW",Description="Low Price"},
                new KeyDescriptionTuple{Key="LAST_PRICE",Description="Last Trade/Last Price"},
                new KeyDescriptionTuple{Key="NUMBER_TICKS",Description="Number Of Ticks"},
                new KeyDescriptionTuple{Key="VOLUME",Description="Volume"},
                new KeyDescriptionTuple{Key="VALUE",Description="Value"}
            });
            return fieldInfoList.AsEnumerable();
        }
    }
}
