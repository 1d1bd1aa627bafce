/*
 * Reads and writes legal entities, their ownership and HFM links, and dynamic attribute columns,
 * each call on its own connection. Load assembles LEs with their owners and HFM links from three
 * queries that share one condition. The single-LE read adds attribute values by re-reading the row
 * untyped. Attribute names come from the attribute table, which AddDynamicField and DeleteAttr
 * change together with legal_entity's columns. GetTimeline and GetReport are static, so RHFMUnit
 * reuses them with its own table and key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using GLET_DataLayer.Models;
using GLET_DataLayer.Utilities;

namespace GLET_DataLayer.Repositories
{
    public class RLegalEntity
    {
        private readonly SqlConnectionFactory scf;

        public RLegalEntity(SqlConnectionFactory scf)
        {
            this.scf = scf;
        }

        public List<LegalEntity> GetLEDashboard(string period)
        {
            using (var c = scf.GetConnection())
            {
                return Load(c, "e.period_id = latest_period(@period)", new { period });
            }
        }

        public LegalEntity GetLegalEntityByID(int le_id, string period_id)
        {
            using (var c = scf.GetConnection())
            {
                var le = Load(c, "e.le_id = @le_id and e.period_id = latest_period(@period_id)", new { le_id, period_id }).FirstOrDefault();
                if (le != null)
                {
                    // Re-read as an untyped row so that columns added at run time, absent from
                    // LegalEntity, can be read by name. le.period_id already holds the resolved
                    // period.
                    var row = (IDictionary<string, object>)c.QueryFirst<object>("select * from legal_entity where le_id = @le_id and period_id = @period_id", new { le.le_id, le.period_id });
                    // Every attribute name must exist as a column, or the indexer throws; NULL
                    // values become null through the as-string cast.
                    le.attributes = Attributes(c).ToDictionary(a => a.field_name, a => row[a.field_name] as string);
                }
                return le;
            }
        }

        /// <summary>The legal entities that match the condition on e, each with its owners and HFM links.</summary>
        private static List<LegalEntity> Load(IDbConnection c, string where, object param)
        {
            // The where text is spliced into all three queries, so it may only use alias e and the
            // names in param.
            var les = c.Query<LegalEntity>("select e.* from legal_entity e where " + where + " order by e.le_id", param).ToList();
            // The left join keeps an owner link whose owner has no row in the period, with
            // le_parent_name null.
            var owners = c.Query<LEOwnership>(@"select o.*, p.le_name le_parent_name from legal_entity e
                join le_ownership o on o.le_id = e.le_id and o.period_id = e.period_id
                left join legal_entity p on p.le_id = o.le_parent_id and p.period_id = o.period_id where " + where, param).ToList();
            var hfms = c.Query<LEHFM>("select l.* from legal_entity e join le_hfm l on l.le_id = e.le_id and l.period_id = e.period_id where " + where, param).ToList();
            foreach (var le in les)
            {
                le.owners = owners.Where(o => o.le_id == le.le_id).ToList();
                le.hfm_units = hfms.Where(h => h.le_id == le.le_id).ToList();
            }
            return les;
        }

        /// <summary>Inserts the LE when le_id is 0, else updates its row for the period (inserting it when missing).</summary>
        public int UpdateLE(LegalEntity le)
        {
            using (var c = scf.GetConnection())
            {
                // le_id 0 takes a sequence value; otherwise the period's row is overwritten, or
                // created when missing. returning le_id and period_id gives the stored key for the
                // attribute updates below.
                var key = c.QueryFirst<LegalEntity>(@"insert into legal_entity
                    (le_id, period_id, le_name, address1, address2, city, state, zip, jurisdiction, status, segment, branch)
                    values (case when @le_id = 0 then nextval('legal_entity_le_id_seq') else @le_id end,
                    latest_period(@period_id), @le_name, @address1, @address2, @city,
                    @state, @zip, @jurisdiction, @status, @segment, @branch)
                    on conflict (le_id, period_id) do update set le_name = excluded.le_name, address1 = excluded.address1,
                    address2 = excluded.address2, city = excluded.city, state = excluded.state, zip = excluded.zip,
                    jurisdiction = excluded.jurisdiction, status = excluded.status, segment = excluded.segment,
                    branch = excluded.branch returning le_id, period_id", le);
                if (le.attributes != null)
                {
                    // Keys not listed in the attribute table are skipped, so only registered
                    // column names are spliced into the update.
                    foreach (var a in Attributes(c).Where(a => le.attributes.ContainsKey(a.field_name)))
                    {
                        // One statement per attribute, run in turn on this connection after the
                        // main row is saved.
                        c.Execute("update legal_entity set " + Quote(a.field_name) + " = @value where le_id = @le_id and period_id = @period_id",
                            new { value = le.attributes[a.field_name], key.le_id, key.period_id });
                    }
                }
                return key.le_id;
            }
        }

        /// <summary>Returns "" when saved, else why not: the LE's owners may hold 100 at most.</summary>
        public string UpdateLEOwnership(LEOwnership leo)
        {
            using (var c = scf.GetConnection())
            {
                // Sums the other owners' shares and leaves out this owner's current row, so a
                // resave replaces its share rather than adding to it. Example: with owners at 60
                // and 30, saving the second at 45 gives 60 + 45 = 105 and is refused, while saving
                // it at 40 gives 100 and is saved. With no other owners, coalesce makes the sum 0.
                var total = c.ExecuteScalar<decimal>(@"select coalesce(sum(ownership::numeric), 0) + @ownership::numeric from le_ownership
                    where le_id = @le_id and le_parent_id <> @le_parent_id and period_id = latest_period(@period_id)", leo);
                // Exactly 100 passes; only a higher total is refused, and then nothing is written.
                if (total > 100)
                {
                    return "The total ownership of legal entity " + leo.le_id + " would be " + total + ", over 100.";
                }
                c.Execute(@"insert into le_ownership (le_id, le_parent_id, period_id, ownership)
                    values (@le_id, @le_parent_id, latest_period(@period_id), @ownership)
                    on conflict (le_id, le_parent_id, period_id) do update set ownership = excluded.ownership", leo);
                return string.Empty;
            }
        }

        public void DeleteLEOwnership(LEOwnership leo)
        {
            using (var c = scf.GetConnection())
            {
                c.Execute("delete from le_ownership where le_id = @le_id and le_parent_id = @le_parent_id and period_id = latest_period(@period_id)", leo);
            }
        }

        public void UpdateLEHFM(LEHFM hfm)
        {
            using (var c = scf.GetConnection())
            {
                c.Execute("insert into le_hfm (le_id, hfm_id, period_id) values (@le_id, @hfm_id, latest_period(@period_id)) on conflict do nothing", hfm);
            }
        }

        public void DeleteLEHFM(LEHFM hfm)
        {
            using (var c = scf.GetConnection())
            {
                c.Execute("delete from le_hfm where le_id = @le_id and hfm_id = @hfm_id and period_id = latest_period(@period_id)", hfm);
            }
        }

        public Timeline GetLETimelineByID(int le_id, DateTime start_date, DateTime end_date)
        {
            return GetTimeline(scf, "le_id", le_id, start_date, end_date);
        }

        public Report GetLEReport(DateTime start_date, DateTime end_date)
        {
            return GetReport(scf, "legal_entity", "le_id", "le_name", start_date, end_date);
        }

        public List<DynamicField> GetAttributes()
        {
            using (var c = scf.GetConnection())
            {
                return Attributes(c);
            }
        }

        private static List<DynamicField> Attributes(IDbConnection c)
        {
            // Sorted by name, which sets the order GetAttributes returns and the order in which
            // UpdateLE writes columns.
            return c.Query<DynamicField>("select field_name from attribute order by field_name").ToList();
        }

        /// <summary>'Create' or 'Add' adds field_name as a text column of legal_entity; 'Delete' drops it.</summary>
        public void AddDynamicField(DynamicField dynamicField)
        {
            // Any other action_type, null included, does nothing.
            if (dynamicField.action_type == "Delete")
            {
                DeleteAttr(dynamicField);
            }
            else if (dynamicField.action_type == "Create" || dynamicField.action_type == "Add")
            {
                using (var c = scf.GetConnection())
                {
                    // Adds the column before recording its name in attribute; both statements go
                    // in one command.
                    c.Execute("alter table legal_entity add column " + Quote(dynamicField.field_name) + " text; insert into attribute values (@field_name)", dynamicField);
                }
            }
        }

        public void DeleteAttr(DynamicField dynamicField)
        {
            using (var c = scf.GetConnection())
            {
                // Drops the column and removes its name from attribute in one command; the
                // column's values for every period go with it.
                c.Execute("alter table legal_entity drop column " + Quote(dynamicField.field_name) + "; delete from attribute where field_name = @field_name", dynamicField);
            }
        }

        private static string Quote(string identifier)
        {
            // Wraps the name in double quotes and doubles any quote inside it, so PostgreSQL takes
            // it literally and case-sensitively: my"col becomes "my""col".
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>The audit rows of one LE or HFM unit (key is its id column) between the dates, oldest first.</summary>
        internal static Timeline GetTimeline(SqlConnectionFactory scf, string key, int id, DateTime start, DateTime end)
        {
            using (var c = scf.GetConnection())
            {
                // key is spliced in as a column name, so callers pass a fixed one (le_id or
                // hfm_id); between includes both end dates.
                return new Timeline { events = c.Query<Audit>("select * from audit where " + key + " = @id and change_date between @start and @end order by audit_id", new { id, start, end }).ToList() };
            }
        }

        /// <summary>For each row of table whose key has audit rows between the dates: the NULL columns of its latest period.</summary>
        internal static Report GetReport(SqlConnectionFactory scf, string table, string key, string name, DateTime start, DateTime end)
        {
            using (var c = scf.GetConnection())
            {
                // distinct on, with order by id then period_id desc, keeps only each id's
                // newest-period row. to_jsonb turns that row into a JSON object, and jsonb_each
                // lists its columns, keeping the names whose value is JSON null. For example, a
                // row with zip and branch NULL gives those two names. table, key and name are
                // spliced in, so only fixed names may be passed.
                return new Report { rows = c.Query<ReportRow>(string.Format(@"select distinct on (t.{1}) t.{1} id, t.{2} name,
                    array(select j.key from jsonb_each(to_jsonb(t)) j where j.value = 'null') null_columns from {0} t
                    where t.{1} in (select {1} from audit where change_date between @start and @end) order by t.{1}, t.period_id desc",
                    table, key, name), new { start, end }).ToList() };
            }
        }
    }
}
