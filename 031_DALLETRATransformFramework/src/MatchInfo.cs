/*
 * Pairs a matched hierarchical component with key/value strings describing the match and renders
 * those pairs as text.
 */
using System.Collections.Generic;
using System.Text;
using DALLETRA.TransformFramework.Server;


namespace DALLETRA.TransformFramework
{

    public sealed class MatchInfo : IMatchInfo
    {

        public MatchInfo(IHierarchicalComponent item, KeyValuePair<string, string>[] data)
        {
            Item = item;
            Data = data;
        }


        #region IMatchInfo Members

        public IHierarchicalComponent Item { get; private set; }

        public KeyValuePair<string, string>[] Data { get; private set; }

        /// <summary>
        /// For example {a,1},{b,2} gives a = '1', b = '2'; a null array gives an empty string, as
        /// does an empty one.
        /// </summary>
        public override string ToString()
        {
            var data = Data;
            if (data == null)
                return string.Empty;

            var sb = new StringBuilder();
            var last = data.Length;
            for (var i = 0; i < last; ++i)
            {
                sb.Append(string.Format("{0} = '{1}'", data[i].Key, data[i].Value));
                // The separator goes after every pair but the last.
                if (i < last - 1)
                {
                    sb.Append(", ");
                }
            }

            return sb.ToString();
        }

        #endregion

    }

}
