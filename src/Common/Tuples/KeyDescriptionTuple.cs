using System;
using System.Collections.Generic;
using Talrotro.FunctionBuilder.Common.Enumerations;

namespace Talrotro.FunctionBuilder.Common.Tuples
{
    /// <summary>
    /// One entry of a set offered to the user: a key with its description and display details.
    /// </summary>
    public class KeyDescriptionTuple
    {
        /// <summary>
        /// Two tuples match when their keys are equal ignoring case.
        /// </summary>
        public static readonly IEqualityComparer<KeyDescriptionTuple> MatchItemComparer = new KeyComparer();

        public string Key { get; set; }
        public string Description { get; set; }
        public string ExtendedDescription { get; set; }
        public string Header { get; set; }
        public string DisplayName { get; set; }
        public string AltValue { get; set; }
        public IEnumerable<BbApiDataSource> DataSources { get; set; }
        public KeyDescriptionActionEnum Action { get; set; }
        public FieldDataTypeEnum FieldDataType { get; set; }
        public bool IsOverride { get; set; }
        public bool IsNotFilterable { get; set; }
        public bool IsExactMatch { get; set; }

        /// <summary>
        /// Equal as MatchItemComparer matches them, so Distinct drops a repeated key.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is KeyDescriptionTuple other && MatchItemComparer.Equals(this, other);
        }

        public override int GetHashCode()
        {
            return MatchItemComparer.GetHashCode(this);
        }

        private class KeyComparer : IEqualityComparer<KeyDescriptionTuple>
        {
            public bool Equals(KeyDescriptionTuple x, KeyDescriptionTuple y)
            {
                return string.Equals(x?.Key, y?.Key, StringComparison.OrdinalIgnoreCase);
            }

            public int GetHashCode(KeyDescriptionTuple obj)
            {
                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Key ?? string.Empty);
            }
        }
    }

    public enum KeyDescriptionActionEnum
    {
        Nothing,
        TargetEndPoint,
        DisplaySelectInsert
    }
}
