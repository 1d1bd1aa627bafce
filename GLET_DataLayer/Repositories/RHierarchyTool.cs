/*
 * Builds ownership charts downward from one LE. The public methods differ only in which filters
 * apply and in returning the whole chart or just its links. GetChart first walks the owner links
 * in a recursive query, then loads every LE it reached as the nodes.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using GLET_DataLayer.Models;
using GLET_DataLayer.Utilities;

namespace GLET_DataLayer.Repositories
{
    public class RHierarchyTool
    {
        private readonly SqlConnectionFactory scf;

        public RHierarchyTool(SqlConnectionFactory scf)
        {
            this.scf = scf;
        }

        public HierarchyChart GetHierarchyChart(int LE_ID, string PeriodId, int? Percentage)
        {
            return GetChart(LE_ID, PeriodId, Percentage, false);
        }

        public HierarchyChart GetHierarchyChartByJuris(int LE_ID, string PeriodId, int? Percentage)
        {
            return GetChart(LE_ID, PeriodId, Percentage, true);
        }

        public List<LEOwnership> GetHierarchyChartPdfByJuris(int LE_ID, string PeriodId)
        {
            return GetChart(LE_ID, PeriodId, null, true).links;
        }

        /// <summary>
        /// The LE and all it owns directly or through others, following only links with ownership >= percentage
        /// when it is given and, with byJuris, only LEs of the root's jurisdiction.
        /// </summary>
        private HierarchyChart GetChart(int id, string period, int? percentage, bool byJuris)
        {
            using (var c = scf.GetConnection())
            {
                // The walk is seeded with the root alone and adds each LE owned by one already
                // reached in the same period; union drops repeated rows, which ends cycles.
                // Example: with percentage 50, a link of '60' is followed and one of '40' is not,
                // so nothing below the second is reached. The final join on the parent drops the
                // seed row, whose parent is null.
                var links = c.Query<LEOwnership>(@"with recursive root as (
                    select le_id, period_id, jurisdiction from legal_entity where le_id = @id and period_id = latest_period(@period)),
                    t (le_id, le_parent_id, period_id, ownership) as (
                    select le_id, null::int, period_id, null::text from root
                    union
                    select o.le_id, o.le_parent_id, o.period_id, o.ownership from t
                    join le_ownership o on o.le_parent_id = t.le_id and o.period_id = t.period_id
                    join legal_entity e on e.le_id = o.le_id and e.period_id = o.period_id
                    where (@percentage is null or o.ownership::numeric >= @percentage)
                    and (not @byJuris or e.jurisdiction = (select jurisdiction from root)))
                    select t.*, p.le_name le_parent_name from t
                    join legal_entity p on p.le_id = t.le_parent_id and p.period_id = t.period_id
                    order by t.le_parent_id, t.le_id", new { id, period, percentage, byJuris }).ToList();
                // The root is added because it has no link row. An LE reached through two owners
                // appears twice, which any(@ids) tolerates.
                var ids = links.Select(l => l.le_id).Concat(new[] { id }).ToArray();
                var nodes = c.Query<LegalEntity>("select * from legal_entity where period_id = latest_period(@period) and le_id = any(@ids) order by le_id",
                    new { period, ids }).ToList();
                return new HierarchyChart { nodes = nodes, links = links };
            }
        }
    }
}
