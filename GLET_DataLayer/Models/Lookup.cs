/*
 * Drop-down data: a value/label pair, and the set of lists the mapping dashboard's filters use.
 */
using System.Collections.Generic;

namespace GLET_DataLayer.Models
{
    /// <summary>One value/label entry of a drop-down list.</summary>
    public class Lookup
    {
        /// <summary>
        /// Typed as object because lists carry int ids or period strings.
        /// </summary>
        public object value { get; set; }
        public string label { get; set; }
    }

    public class DashboardLookup
    {
        public List<Lookup> jurisdiction { get; set; }
        public List<Lookup> status { get; set; }
        public List<Lookup> segment { get; set; }
        public List<Lookup> branch { get; set; }
        public List<Lookup> hfm_unit { get; set; }
        public List<Lookup> workbook { get; set; }
    }
}
