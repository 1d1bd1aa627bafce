/*
 * Reads and writes HFM units, their workbook links, and their audit timeline and report, each call
 * on a fresh connection from the factory. Every period-bound query passes the caller's period
 * through the database function latest_period. Load builds units and their workbooks from two
 * queries that share one condition. The timeline and the report come from RLegalEntity's static
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using GLET_DataLayer.Models;
using GLET_DataLayer.Utilities;

namespace GLET_DataLayer.Repositories
{
    public class RHFMUnit
    {
        private readonly SqlConnectionFactory scf;

        public RHFMUnit(SqlConnectionFactory scf)
        {
            this.scf = scf;
        }

        public List<HFMUnit> GetHFMUnitDashboard(string period_id)
        {
            return Load("u.period_id = latest_period(@period_id)", new { period_id });
        }

        public HFMUnit GetHFMByID(int hfm_id, string period_id)
        {
            return Load("u.hfm_id = @hfm_id and u.period_id = latest_period(@period_id)", new { hfm_id, period_id }).FirstOrDefault();
        }

        /// <summary>The HFM units that match the condition on u, each with its workbooks.</summary>
        private List<HFMUnit> Load(string where, object param)
        {
            using (var c = scf.GetConnection())
            {
                // The where text is spliced into both queries, so it may only refer to alias u and
                // to the names in param.
                var units = c.Query<HFMUnit>("select u.* from hfm_unit u where " + where + " order by u.hfm_id", param).ToList();
                // Joining on period_id keeps each unit's links in the same period as the unit.
                var workbooks = c.Query<HFMWorkbook>("select w.* from hfm_unit u join hfm_workbook w on w.hfm_id = u.hfm_id and w.period_id = u.period_id where " + where, param).ToList();
                foreach (var u in units)
                {
                    // Matches by hfm_id in memory; a unit with no links gets an empty list, not
                    // null.
                    u.workbooks = workbooks.Where(w => w.hfm_id == u.hfm_id).ToList();
                }
                return units;
            }
        }

        /// <summary>Inserts the unit when hfm_id is 0, else updates its row for the period (inserting it when missing).</summary>
        public int UpdateHFM(HFMUnit hu)
        {
            using (var c = scf.GetConnection())
            {
                // With hfm_id 0 the sequence supplies a new id. A nonzero id either hits the
                // (hfm_id, period_id) conflict and only renames the unit, or inserts a row for a
                // new period. returning yields the id in both cases.
                return c.ExecuteScalar<int>(@"insert into hfm_unit (hfm_id, period_id, hfm_name)
                    values (case when @hfm_id = 0 then nextval('hfm_unit_hfm_id_seq') else @hfm_id end,
                    latest_period(@period_id), @hfm_name)
                    on conflict (hfm_id, period_id) do update set hfm_name = excluded.hfm_name returning hfm_id", hu);
            }
        }

        public void UpdateHFMWorkbook(HFMWorkbook wb)
        {
            using (var c = scf.GetConnection())
            {
                // Adding a link that already exists is a no-op, not an error.
                c.Execute("insert into hfm_workbook (hfm_id, workbook_id, period_id) values (@hfm_id, @workbook_id, latest_period(@period_id)) on conflict do nothing", wb);
            }
        }

        public void DeleteHFMWorkbook(HFMWorkbook wb)
        {
            using (var c = scf.GetConnection())
            {
                c.Execute("delete from hfm_workbook where hfm_id = @hfm_id and workbook_id = @workbook_id and period_id = latest_period(@period_id)", wb);
            }
        }

        public Timeline GetHFMTimeline(int hfm_id, DateTime start_date, DateTime end_date)
        {
            return RLegalEntity.GetTimeline(scf, "hfm_id", hfm_id, start_date, end_date);
        }

        public Report GetHFMReport(DateTime start_date, DateTime end_date)
        {
            return RLegalEntity.GetReport(scf, "hfm_unit", "hfm_id", "hfm_name", start_date, end_date);
        }
    }
}
