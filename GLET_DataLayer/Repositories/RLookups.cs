/*
 * Builds value/label lists for drop-downs; each method opens one connection and runs its queries
 * through the Query helper. The SQL comes from shared fragments. The period-bound ones go through
 * the database function latest_period. The Latest ones pick one row per id across all periods,
 * keeping the name from its newest period.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using GLET_DataLayer.Models;
using GLET_DataLayer.Utilities;

namespace GLET_DataLayer.Repositories
{
    /// <summary>Value/label lists for the UI's drop-downs.</summary>
    public class RLookups
    {
        /// <summary>
        /// Ends without an order by and uses alias e, so callers append their own conditions and
        /// then the order.
        /// </summary>
        private const string PeriodLEs = "select le_id as value, le_name as label from legal_entity e where period_id = latest_period(@period)";
        private const string PeriodHFMs = "select hfm_id as value, hfm_name as label from hfm_unit where period_id = latest_period(@period) order by label";
        private const string PeriodWorkbooks = "select workbook_id as value, workbook_name as label from workbook where period_id = latest_period(@period) order by label";
        /// <summary>
        /// Callers append after the trailing space a clause ending in an order by led by the id and
        /// then period_id desc. distinct on requires the id to lead, and the descending period
        /// keeps the newest name.
        /// </summary>
        private const string LatestLEs = "select distinct on (le_id) le_id as value, le_name as label from legal_entity ";
        private const string LatestHFMs = "select distinct on (hfm_id) hfm_id as value, hfm_name as label from hfm_unit ";

        private readonly SqlConnectionFactory scf;

        public RLookups(SqlConnectionFactory scf)
        {
            this.scf = scf;
        }

        private static List<Lookup> Query(IDbConnection c, string sql, object param = null)
        {
            return c.Query<Lookup>(sql, param).ToList();
        }

        /// <summary>The periods, newest first; only those where the LE / HFM unit has a row when one is given.</summary>
        public List<Lookup> GetAllPeriods(int? le_id, int? hfm_id)
        {
            using (var c = scf.GetConnection())
            {
                // A null id switches its filter off, and distinct keeps one entry per period.
                // Labels sort as text, descending.
                return Query(c, @"select distinct period_id as value, period_id as label from periods
                    where (@le_id is null or le_id = @le_id) and (@hfm_id is null or hfm_id = @hfm_id) order by label desc", new { le_id, hfm_id });
            }
        }

        /// <summary>The mapping dashboard's filter values.</summary>
        public DashboardLookup GetAdvancedFilter()
        {
            using (var c = scf.GetConnection())
            {
                // {0} is filled only with the fixed column names below; rows where that column is
                // NULL are left out.
                const string distinct = "select distinct {0} as value, {0} as label from legal_entity where {0} is not null order by label";
                // The four attribute lists take every distinct value from any period. Units and
                // workbooks span all periods, with one entry per id carrying its newest name.
                return new DashboardLookup
                {
                    jurisdiction = Query(c, string.Format(distinct, "jurisdiction")),
                    status = Query(c, string.Format(distinct, "status")),
                    segment = Query(c, string.Format(distinct, "segment")),
                    branch = Query(c, string.Format(distinct, "branch")),
                    hfm_unit = Query(c, LatestHFMs + "order by hfm_id, period_id desc"),
                    workbook = Query(c, "select distinct on (workbook_id) workbook_id as value, workbook_name as label from workbook order by workbook_id, period_id desc")
                };
            }
        }

        /// <summary>The period's other LEs (possible owners) and HFM units.</summary>
        public Dictionary<string, List<Lookup>> GetLELookups(int LE_ID, string PERIOD_ID)
        {
            using (var c = scf.GetConnection())
            {
                // This one object feeds both queries: the LE list uses LE_ID, and both use period.
                var param = new { LE_ID, period = PERIOD_ID };
                // The LE itself is left out of its own list of possible owners.
                return new Dictionary<string, List<Lookup>>
                {
                    { "le", Query(c, PeriodLEs + " and le_id <> @LE_ID order by label", param) },
                    { "hfm", Query(c, PeriodHFMs, param) }
                };
            }
        }

        /// <summary>The period's workbooks and LEs.</summary>
        public Dictionary<string, List<Lookup>> GetHFMLookups(int HFM_ID, string PERIOD_ID)
        {
            using (var c = scf.GetConnection())
            {
                // Both lists are filtered only by period.
                var param = new { period = PERIOD_ID };
                return new Dictionary<string, List<Lookup>>
                {
                    { "workbook", Query(c, PeriodWorkbooks, param) },
                    { "le", Query(c, PeriodLEs + " order by label", param) }
                };
            }
        }

        /// <summary>The HFM units.</summary>
        public List<Lookup> GetWorkbookLookups()
        {
            using (var c = scf.GetConnection())
            {
                // Spans all periods, with the newest name per unit.
                return Query(c, LatestHFMs + "order by hfm_id, period_id desc");
            }
        }

        /// <summary>The LEs and HFM units that have audit rows.</summary>
        public Dictionary<string, List<Lookup>> GetTimelineLookup()
        {
            using (var c = scf.GetConnection())
            {
                // Only ids that appear in audit, each with the name from its newest period.
                return new Dictionary<string, List<Lookup>>
                {
                    { "le", Query(c, LatestLEs + "where le_id in (select le_id from audit) order by le_id, period_id desc") },
                    { "hfm", Query(c, LatestHFMs + "where hfm_id in (select hfm_id from audit) order by hfm_id, period_id desc") }
                };
            }
        }

        /// <summary>The period's LEs that own another LE.</summary>
        public List<Lookup> GetHierarchyLELookups(string period)
        {
            using (var c = scf.GetConnection())
            {
                // exists keeps only LEs that own at least one LE in the same period.
                return Query(c, PeriodLEs + @" and exists (select 1 from le_ownership o
                    where o.le_parent_id = e.le_id and o.period_id = e.period_id) order by label", new { period });
            }
        }
    }
}
