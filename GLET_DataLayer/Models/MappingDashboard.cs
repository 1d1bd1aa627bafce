/*
 * One flattened mapping dashboard row: an LE with one linked HFM unit and one of that unit's
 * workbooks. The unit and workbook fields are null when the LE has none.
 */
namespace GLET_DataLayer.Models
{
    public class MappingDashboard
    {
        public int le_id { get; set; }
        public string le_name { get; set; }
        public string period_id { get; set; }
        public string jurisdiction { get; set; }
        public string status { get; set; }
        public string segment { get; set; }
        public string branch { get; set; }
        public int? hfm_id { get; set; }
        public string hfm_name { get; set; }
        public int? workbook_id { get; set; }
        public string workbook_name { get; set; }
    }
}
