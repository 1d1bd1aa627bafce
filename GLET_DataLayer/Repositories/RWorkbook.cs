/*
 * Lists a period's workbooks and saves one, using the same insert-or-update pattern as the other
 * repositories.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;
using GLET_DataLayer.Models;
using GLET_DataLayer.Utilities;

namespace GLET_DataLayer.Repositories
{
    public class RWorkbook
    {
        private readonly SqlConnectionFactory scf;

        public RWorkbook(SqlConnectionFactory scf)
        {
            this.scf = scf;
        }

        public List<Workbook> GetWorkbookDashboard(string period_id)
        {
            using (var c = scf.GetConnection())
            {
                return c.Query<Workbook>("select * from workbook where period_id = latest_period(@period_id) order by workbook_id", new { period_id }).ToList();
            }
        }

        /// <summary>Inserts the workbook when workbook_id is 0, else updates its row for the period; returns its id.</summary>
        public string UpdateWorkbook(Workbook wo)
        {
            using (var c = scf.GetConnection())
            {
                // workbook_id 0 takes a sequence value; otherwise that id's row for the period is
                // renamed, or created when missing. The id comes back as a string, so 42 is
                // returned as "42".
                return c.ExecuteScalar<int>(@"insert into workbook (workbook_id, period_id, workbook_name)
                    values (case when @workbook_id = 0 then nextval('workbook_workbook_id_seq') else @workbook_id end,
                    latest_period(@period_id), @workbook_name)
                    on conflict (workbook_id, period_id) do update set workbook_name = excluded.workbook_name returning workbook_id", wo).ToString();
            }
        }
    }
}
