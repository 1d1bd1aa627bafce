/*
 * Shapes for legal entities and their links, each row keyed by an id and period_id. RLegalEntity
 * loads an LE with its owner and HFM link rows and, for a single LE, its attribute values.
 */
using System.Collections.Generic;

namespace GLET_DataLayer.Models
{
    public class LegalEntity
    {
        public int le_id { get; set; }
        public string period_id { get; set; }
        public string le_name { get; set; }
        public string address1 { get; set; }
        public string address2 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zip { get; set; }
        public string jurisdiction { get; set; }
        public string status { get; set; }
        public string segment { get; set; }
        public string branch { get; set; }
        /// <summary>
        /// Rows where this LE is the owned one (le_id); le_parent_id names the owner.
        /// </summary>
        public List<LEOwnership> owners { get; set; }
        public List<LEHFM> hfm_units { get; set; }
        /// <summary>Values of the dynamic attribute columns, by field_name.</summary>
        public Dictionary<string, string> attributes { get; set; }
    }

    public class LEOwnership
    {
        public int le_id { get; set; }
        public int le_parent_id { get; set; }
        public string le_parent_name { get; set; }
        public string period_id { get; set; }
        /// <summary>
        /// A share held as text; the database casts it to numeric to sum it against 100 or compare
        /// it with a threshold.
        /// </summary>
        public string ownership { get; set; }
    }

    public class LEHFM
    {
        public int le_id { get; set; }
        public int hfm_id { get; set; }
        public string period_id { get; set; }
    }

    public class DynamicField
    {
        /// <summary>
        /// Used as a legal_entity column name and quoted when put into SQL.
        /// </summary>
        public string field_name { get; set; }
        /// <summary>'Create', 'Add' or 'Delete'.</summary>
        public string action_type { get; set; }
    }
}
