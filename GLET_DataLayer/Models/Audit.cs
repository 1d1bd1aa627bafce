/*
 * Carries audit data read back from the database. Audit is one audit row. Timeline holds one LE's
 * or one HFM unit's rows in audit order. Report lists each audited entity's columns that are left
 * NULL.
 */
using System;
using System.Collections.Generic;

namespace GLET_DataLayer.Models
{
    public class Audit
    {
        public string table_name { get; set; }
        public int? le_id { get; set; }
        public int? hfm_id { get; set; }
        public string period_id { get; set; }
        public string action { get; set; }
        public DateTime change_date { get; set; }
    }

    public class Timeline
    {
        public List<Audit> events { get; set; }
    }

    public class ReportRow
    {
        public int id { get; set; }
        public string name { get; set; }
        public string[] null_columns { get; set; }
    }

    public class Report
    {
        public List<ReportRow> rows { get; set; }
    }
}
