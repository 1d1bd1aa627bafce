-- Schema of the GLET data layer (PostgreSQL). Loaded by scripts/start.sh into a new, empty database.
create extension if not exists pgcrypto;

create table legal_entity (le_id serial, period_id text not null, le_name text, address1 text, address2 text,
  city text, state text, zip text, jurisdiction text, status text, segment text, branch text,
  primary key (le_id, period_id));
create table hfm_unit (hfm_id serial, period_id text not null, hfm_name text, primary key (hfm_id, period_id));
create table workbook (workbook_id serial, period_id text not null, workbook_name text,
  primary key (workbook_id, period_id));
create table le_ownership (le_id int, le_parent_id int, period_id text, ownership text,
  primary key (le_id, le_parent_id, period_id));
create table le_hfm (le_id int, hfm_id int, period_id text, primary key (le_id, hfm_id, period_id));
create table hfm_workbook (hfm_id int, workbook_id int, period_id text, primary key (hfm_id, workbook_id, period_id));
-- The dynamic attributes: each is also a text column of legal_entity.
create table attribute (field_name text primary key);
create table audit (audit_id serial primary key, table_name text, le_id int, hfm_id int, period_id text,
  action text, change_date timestamp not null default now());
create table roles (role_id serial primary key, role_name text not null);
insert into roles (role_name) values ('Admin'), ('Editor'), ('Viewer');
-- password holds crypt()'s hash.
create table users (user_id text primary key, first_name text, last_name text, email text,
  role_id int references roles, password text);

-- The periods are the distinct period_ids present; a null or empty period means the latest one (this month's
-- when there is none yet).
create view periods as
  select le_id, null::int hfm_id, period_id from legal_entity
  union select null, hfm_id, period_id from hfm_unit
  union select null, null, period_id from workbook;
create function latest_period(p text) returns text language sql stable as
  $$ select coalesce(nullif(p, ''), (select max(period_id) from periods), to_char(now(), 'YYYY-MM')) $$;

create function audit_row() returns trigger language plpgsql as $$
declare r jsonb;
begin
  if tg_op = 'DELETE' then r := to_jsonb(old); else r := to_jsonb(new); end if;
  insert into audit (table_name, le_id, hfm_id, period_id, action)
    values (tg_table_name, (r->>'le_id')::int, (r->>'hfm_id')::int, r->>'period_id', tg_op);
  return null;
end $$;
create trigger audit after insert or update or delete on legal_entity for each row execute function audit_row();
create trigger audit after insert or update or delete on hfm_unit for each row execute function audit_row();
create trigger audit after insert or update or delete on workbook for each row execute function audit_row();
create trigger audit after insert or update or delete on le_ownership for each row execute function audit_row();
create trigger audit after insert or update or delete on le_hfm for each row execute function audit_row();
create trigger audit after insert or update or delete on hfm_workbook for each row execute function audit_row();
