/*
 * Holds HFM units, workbooks and the hfm_workbook links between them, each keyed by an id plus
 * period_id. RHFMUnit fills each unit's workbooks list with its link rows for the same period.
 */
using System.Collections.Generic;

namespace GLET_DataLayer.Models
{
    public class HFMUnit
    {
        public int hfm_id { get; set; }
        public string period_id { get; set; }
        public string hfm_name { get; set; }
        public List<HFMWorkbook> workbooks { get; set; }
    }

    public class HFMWorkbook
    {
        public int hfm_id { get; set; }
        public int workbook_id { get; set; }
        public string period_id { get; set; }
    }

    public class Workbook
    {
        public int workbook_id { get; set; }
        public string period_id { get; set; }
        public string workbook_name { get; set; }
    }
}
