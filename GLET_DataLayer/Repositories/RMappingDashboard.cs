/*
 * Produces the mapping dashboard's flattened LE-to-HFM-unit-to-workbook rows for one period in a
 * single query.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using GLET_DataLayer.Models;
using GLET_DataLayer.Utilities;

namespace GLET_DataLayer.Repositories
{
    public class RMappingDashboard
    {
        private readonly SqlConnectionFactory scf;

        public RMappingDashboard(SqlConnectionFactory scf)
        {
            this.scf = scf;
        }

        /// <summary>One row per LE, HFM unit and workbook of the period; each filter applies only when given.</summary>
        public List<MappingDashboard> GetMappingDashboard(string jurisdiction, string status, string segment, string branch, int? hfmUnit, int? workbook, string periodId)
        {
            using (var c = scf.GetConnection())
            {
                // Left joins keep an LE with no unit as one row with null unit and workbook
                // fields, and each join matches e.period_id so every part comes from one period.
                // Example: an LE with two units of three workbooks each gives six rows. A null
                // filter is skipped; a given hfmUnit or workbook filter also drops LEs that lack
                // one.
                return c.Query<MappingDashboard>(@"select e.le_id, e.le_name, e.period_id, e.jurisdiction, e.status, e.segment, e.branch,
                    h.hfm_id, h.hfm_name, w.workbook_id, w.workbook_name from legal_entity e
                    left join le_hfm lh on lh.le_id = e.le_id and lh.period_id = e.period_id
                    left join hfm_unit h on h.hfm_id = lh.hfm_id and h.period_id = e.period_id
                    left join hfm_workbook hw on hw.hfm_id = h.hfm_id and hw.period_id = e.period_id
                    left join workbook w on w.workbook_id = hw.workbook_id and w.period_id = e.period_id
                    where e.period_id = latest_period(@periodId)
                    and (@jurisdiction is null or e.jurisdiction = @jurisdiction) and (@status is null or e.status = @status)
                    and (@segment is null or e.segment = @segment) and (@branch is null or e.branch = @branch)
                    and (@hfmUnit is null or h.hfm_id = @hfmUnit) and (@workbook is null or w.workbook_id = @workbook)
                    order by e.le_id, h.hfm_id, w.workbook_id",
                    new { jurisdiction, status, segment, branch, hfmUnit, workbook, periodId }).ToList();
            }
        }
    }
}
