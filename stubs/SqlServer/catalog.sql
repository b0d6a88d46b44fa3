-- Part of the SQL Server stand-in (see Program.cs): what PostgreSQL needs to answer the T-SQL
-- forms the stand-in passes on. Run by the stand-in into template1 and every database at start,
-- so each database that CREATE DATABASE makes has it too. Names a T-SQL statement uses without a
-- schema are found through the search path "dbo, sys, pg_catalog, public" (so sys.bit, a
-- boolean, comes before PostgreSQL's bit string type).
CREATE SCHEMA IF NOT EXISTS sys;
CREATE SCHEMA IF NOT EXISTS dbo;
GRANT USAGE ON SCHEMA sys, dbo TO PUBLIC;
CREATE EXTENSION IF NOT EXISTS dblink;

-- SQL Server compares names without regard to case.
DO $$ BEGIN
  CREATE COLLATION sys.ci (provider = icu, locale = 'und-u-ks-level2', deterministic = false);
EXCEPTION WHEN duplicate_object THEN NULL; END $$;

-- T-SQL type names that PostgreSQL knows under other names (nvarchar(n) and varbinary(n) are
-- rewritten by the stand-in, since a domain takes no length).
DO $$ DECLARE d text[]; BEGIN
  FOREACH d SLICE 1 IN ARRAY ARRAY[
    ['uniqueidentifier','uuid'], ['ntext','text'], ['datetime','timestamp(3)'], ['smalldatetime','timestamp(0)'],
    ['bit','boolean'], ['tinyint','smallint'], ['money','numeric(19,4)'], ['smallmoney','numeric(10,4)'],
    ['image','bytea'], ['sysname','varchar(128)'], ['datetime2','timestamp']] LOOP
    BEGIN
      EXECUTE format('CREATE DOMAIN sys.%I AS %s', d[1], d[2]);
    EXCEPTION WHEN duplicate_object THEN NULL; END;
  END LOOP;
END $$;

-- bit columns compared with 0 and 1, as T-SQL writes them.
CREATE OR REPLACE FUNCTION sys.bit_eq(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 = ($2 <> 0)';
CREATE OR REPLACE FUNCTION sys.bit_ne(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 <> ($2 <> 0)';
DO $$ BEGIN
  CREATE OPERATOR sys.= (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = sys.bit_eq);
  CREATE OPERATOR sys.<> (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = sys.bit_ne);
EXCEPTION WHEN duplicate_function OR duplicate_object THEN NULL; END $$;

-- Built-in functions.
CREATE OR REPLACE FUNCTION sys.newid() RETURNS uuid LANGUAGE sql VOLATILE AS 'SELECT gen_random_uuid()';
CREATE OR REPLACE FUNCTION sys.getdate() RETURNS timestamp LANGUAGE sql STABLE AS 'SELECT localtimestamp(3)';
CREATE OR REPLACE FUNCTION sys.db_name() RETURNS text LANGUAGE sql STABLE AS 'SELECT current_database()::text';
CREATE OR REPLACE FUNCTION sys.user_name() RETURNS text LANGUAGE sql STABLE AS 'SELECT current_user::text';
CREATE OR REPLACE FUNCTION sys.suser_sname() RETURNS text LANGUAGE sql STABLE AS 'SELECT session_user::text';
CREATE OR REPLACE FUNCTION sys.object_id(name text) RETURNS integer LANGUAGE sql STABLE AS $$
  SELECT coalesce(to_regclass(name)::oid::integer, (
    SELECT min(p.oid)::integer FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace
    WHERE p.proname = lower(substring(name FROM '([^.]+)$'))
      AND (n.nspname = lower(substring(name FROM '^([^.]+)\.[^.]+$'))
           OR name NOT LIKE '%.%' AND n.nspname = ANY (current_schemas(false)))))
$$;

-- Catalog views.
CREATE OR REPLACE VIEW sys.databases AS
  SELECT d.datname::text COLLATE sys.ci AS name, d.oid::integer AS database_id,
         (pg_stat_file('base/' || d.oid || '/PG_VERSION')).modification::timestamp(3) AS create_date
  FROM pg_database d WHERE NOT d.datistemplate AND d.datname <> 'postgres';
CREATE OR REPLACE VIEW sys.sysdatabases AS
  SELECT name, database_id AS dbid, create_date AS crdate FROM sys.databases;
CREATE OR REPLACE VIEW sys.indexes AS
  SELECT i.indrelid::integer AS object_id, c.relname::text COLLATE sys.ci AS name, i.indexrelid::integer AS index_id,
         i.indisunique AS is_unique, i.indisprimary AS is_primary_key
  FROM pg_index i JOIN pg_class c ON c.oid = i.indexrelid;
-- Logins are PostgreSQL roles; a login's sid is derived from its name.
CREATE OR REPLACE VIEW sys.sql_logins AS
  SELECT r.rolname::text COLLATE sys.ci AS name, decode(md5(r.rolname), 'hex') AS sid, r.oid::integer AS principal_id,
         'S'::char(1) AS type, NOT r.rolcanlogin AS is_disabled
  FROM pg_roles r WHERE r.rolcanlogin;
-- The Windows group logins SQL Server Express installs with, BUILTIN\Users and
-- BUILTIN\Administrators: roles that don't log in themselves, listed by sys.syslogins under the
-- groups' well-known SIDs (S-1-5-32-545 and S-1-5-32-544 in binary form).
DO $$ DECLARE g text; BEGIN
  FOREACH g IN ARRAY ARRAY['builtin\users', 'builtin\administrators'] LOOP
    BEGIN
      EXECUTE format('CREATE ROLE %I', g);
    EXCEPTION WHEN duplicate_object THEN NULL; END;
  END LOOP;
END $$;
CREATE OR REPLACE VIEW sys.syslogins AS
  SELECT sid, name, name AS loginname, principal_id AS suid FROM sys.sql_logins
  UNION ALL
  SELECT g.sid, g.name COLLATE sys.ci, g.name COLLATE sys.ci, r.oid::integer
  FROM (VALUES ('BUILTIN\Users', '\x01020000000000052000000021020000'::bytea),
               ('BUILTIN\Administrators', '\x01020000000000052000000020020000'::bytea)) AS g(name, sid)
  JOIN pg_roles r ON r.rolname = lower(g.name);
-- Database users (CREATE USER ... FOR LOGIN) are kept per database.
CREATE TABLE IF NOT EXISTS sys.database_users (name text PRIMARY KEY, login text NOT NULL, createdate timestamp(3) NOT NULL DEFAULT localtimestamp(3));
GRANT SELECT ON sys.database_users TO PUBLIC;
CREATE OR REPLACE VIEW sys.sysusers AS
  SELECT 1 AS uid, 'dbo'::text COLLATE sys.ci AS name, NULL::timestamp(3) AS createdate, NULL::timestamp(3) AS updatedate
  UNION ALL
  SELECT 4 + row_number() OVER (ORDER BY createdate, name)::integer, name COLLATE sys.ci, createdate, createdate FROM sys.database_users;

-- The registry that xp_instance_regread/regwrite read and write: one table, in master.
CREATE OR REPLACE FUNCTION sys.xp_instance_regread(hive text, key text, value_name text) RETURNS text LANGUAGE plpgsql AS $$
BEGIN
  IF current_database() = 'master' THEN
    RETURN (SELECT r.data FROM sys.registry r WHERE r.hive = lower($1) AND r.key = lower($2) AND r.value_name = lower($3));
  END IF;
  RETURN (SELECT t.data FROM dblink(format('host=%s port=%s dbname=master user=%s', host(inet_server_addr()), inet_server_port(), current_user),
      format('SELECT sys.xp_instance_regread(%L, %L, %L)', $1, $2, $3)) AS t(data text));
END $$;
CREATE OR REPLACE FUNCTION sys.xp_instance_regwrite(hive text, key text, value_name text, type text, data text) RETURNS void LANGUAGE plpgsql AS $$
BEGIN
  IF current_database() = 'master' THEN
    INSERT INTO sys.registry AS r VALUES (lower($1), lower($2), lower($3), upper($4), $5)
      ON CONFLICT ON CONSTRAINT registry_pkey DO UPDATE SET type = excluded.type, data = excluded.data;
    RETURN;
  END IF;
  PERFORM dblink_exec(format('host=%s port=%s dbname=master user=%s', host(inet_server_addr()), inet_server_port(), current_user),
      format('SELECT sys.xp_instance_regwrite(%L, %L, %L, %L, %L)', $1, $2, $3, $4, $5));
END $$;

CREATE OR REPLACE FUNCTION sys.xp_instance_regwrite(hive text, key text, value_name text, type text, data bigint) RETURNS void LANGUAGE sql AS
  'SELECT sys.xp_instance_regwrite($1, $2, $3, $4, $5::text)';

-- Parameters of a procedure or function, as SqlCommandBuilder.DeriveParameters asks for them.
CREATE OR REPLACE FUNCTION sys.procedure_parameters(procedure_name text)
RETURNS TABLE (ordinal integer, parameter_name text, mode text, type_name text, char_length integer, num_precision integer, num_scale integer)
LANGUAGE sql STABLE AS $$
  SELECT 0, CASE WHEN p.proretset THEN '@TABLE_RETURN_VALUE' ELSE '@RETURN_VALUE' END, 'RETURN',
         CASE WHEN p.proretset THEN 'table' ELSE 'integer' END, NULL::integer, 10, 0
  FROM pg_proc p WHERE p.oid = sys.object_id(procedure_name)
  UNION ALL
  SELECT a.n::integer, '@' || coalesce(nullif(p.proargnames[a.n], ''), 'p' || a.n),
         CASE coalesce(p.proargmodes[a.n], 'i') WHEN 'o' THEN 'OUT' WHEN 'b' THEN 'INOUT' ELSE 'IN' END,
         format_type(coalesce(p.proallargtypes[a.n], p.proargtypes[a.n - 1]), NULL), NULL, NULL, NULL
  FROM pg_proc p, generate_series(1, coalesce(array_length(p.proallargtypes, 1), p.pronargs)) AS a(n)
  WHERE p.oid = sys.object_id(procedure_name) AND coalesce(p.proargmodes[a.n], 'i') NOT IN ('t')
  ORDER BY 1
$$;

-- The spelling of the names that CREATE TABLE gave, so result columns carry it as SQL Server's do.
CREATE TABLE IF NOT EXISTS sys.name_case (lower_name text PRIMARY KEY, name text NOT NULL);
GRANT SELECT ON sys.name_case TO PUBLIC;

-- xml methods. The stand-in turns col.exist(p), col.value(p, t), col.query(p) and
-- CROSS APPLY col.nodes(p) into these; paths taken relative to a node from nodes() arrive
-- prefixed with /*/ since PostgreSQL evaluates every path from the document node.
CREATE OR REPLACE FUNCTION sys.xml_unescape(s text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
  SELECT replace(replace(replace(replace(replace(s, '&lt;', '<'), '&gt;', '>'), '&quot;', '"'), '&apos;', ''''), '&amp;', '&')
$$;
CREATE OR REPLACE FUNCTION sys.xml_exist(path text, doc xml) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN doc IS NULL THEN NULL ELSE xpath_exists(path, doc) END
$$;
CREATE OR REPLACE FUNCTION sys.xml_value(path text, doc xml) RETURNS text LANGUAGE sql IMMUTABLE AS $$
  SELECT sys.xml_unescape((xpath('string(' || path || ')', doc))[1]::text)
$$;
CREATE OR REPLACE FUNCTION sys.xml_query(path text, doc xml) RETURNS xml LANGUAGE sql IMMUTABLE AS $$
  SELECT XMLPARSE(CONTENT array_to_string(xpath(path, doc)::text[], ''))
$$;
CREATE OR REPLACE FUNCTION sys.xml_nodes(path text, doc xml) RETURNS xml[] LANGUAGE sql IMMUTABLE AS $$
  SELECT xpath(path, doc)
$$;
-- sql:variable("@v") inside a path: the value as an XPath string literal.
DROP FUNCTION IF EXISTS sys.xpath_string(anyelement);
CREATE OR REPLACE FUNCTION sys.xpath_string(v text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN position('"' IN v::text) = 0 THEN '"' || v::text || '"'
              ELSE 'concat("' || replace(v::text, '"', '", ''"'', "') || '")' END
$$;
-- The T-SQL type name, OLE DB type code and SqlDbType number of a PostgreSQL type, as
-- sp_procedure_params_100_managed reports them to SqlCommandBuilder.DeriveParameters.
CREATE OR REPLACE FUNCTION sys.tsql_type(pg_type text, OUT type_name text, OUT oledb_type smallint, OUT sqldbtype smallint) LANGUAGE sql IMMUTABLE AS $$
  SELECT coalesce(m.t, 'nvarchar'), coalesce(m.o, 202)::smallint, coalesce(m.d, 12)::smallint FROM (SELECT 1) AS one LEFT JOIN (VALUES
    ('bigint', 'bigint', 20, 0), ('integer', 'int', 3, 8), ('smallint', 'smallint', 2, 16), ('boolean', 'bit', 11, 2),
    ('real', 'real', 4, 13), ('double precision', 'float', 5, 6), ('numeric', 'decimal', 131, 5), ('uuid', 'uniqueidentifier', 72, 14),
    ('timestamp without time zone', 'datetime', 135, 4), ('timestamp with time zone', 'datetime', 135, 4), ('date', 'datetime', 135, 4),
    ('bytea', 'varbinary', 204, 21), ('xml', 'xml', 141, 25), ('character', 'nchar', 130, 10), ('table', 'table', 12, 23)
  ) AS m(pg, t, o, d) ON m.pg = regexp_replace(pg_type, '\(.*\)', '')
$$;

-- INFORMATION_SCHEMA as SQL Server answers it: names compare without regard to case, tables
-- carry the spelling CREATE TABLE gave, types their T-SQL names, and PostgreSQL's own schemas
-- stay out. The stand-in reads INFORMATION_SCHEMA.x as information_schema_tsql.x.
CREATE SCHEMA IF NOT EXISTS information_schema_tsql;
GRANT USAGE ON SCHEMA information_schema_tsql TO PUBLIC;
CREATE OR REPLACE FUNCTION sys.spelled(name text) RETURNS text LANGUAGE sql STABLE AS $$
  SELECT coalesce((SELECT n.name FROM sys.name_case n WHERE n.lower_name = $1), $1)
$$;
CREATE OR REPLACE FUNCTION sys.user_schema(name text) RETURNS boolean LANGUAGE sql IMMUTABLE AS $$
  SELECT name NOT IN ('pg_catalog', 'information_schema', 'sys', 'information_schema_tsql', 'pg_toast')
$$;
CREATE OR REPLACE VIEW information_schema_tsql.tables AS
  SELECT table_catalog::text COLLATE sys.ci AS table_catalog, table_schema::text COLLATE sys.ci AS table_schema,
         sys.spelled(table_name) COLLATE sys.ci AS table_name, table_type::text AS table_type
  FROM information_schema.tables WHERE sys.user_schema(table_schema);
CREATE OR REPLACE VIEW information_schema_tsql.views AS
  SELECT table_catalog::text COLLATE sys.ci AS table_catalog, table_schema::text COLLATE sys.ci AS table_schema,
         sys.spelled(table_name) COLLATE sys.ci AS table_name, check_option::text AS check_option, is_updatable::text AS is_updatable
  FROM information_schema.views WHERE sys.user_schema(table_schema);
CREATE OR REPLACE VIEW information_schema_tsql.columns AS
  SELECT table_catalog::text COLLATE sys.ci AS table_catalog, table_schema::text COLLATE sys.ci AS table_schema,
         sys.spelled(table_name) COLLATE sys.ci AS table_name, sys.spelled(column_name) COLLATE sys.ci AS column_name,
         ordinal_position::integer AS ordinal_position, column_default::text AS column_default, is_nullable::text AS is_nullable,
         (sys.tsql_type(coalesce(domain_name, data_type)::text)).type_name AS data_type,
         character_maximum_length::integer AS character_maximum_length, character_octet_length::integer AS character_octet_length,
         numeric_precision::smallint AS numeric_precision, numeric_precision_radix::smallint AS numeric_precision_radix,
         numeric_scale::integer AS numeric_scale, datetime_precision::smallint AS datetime_precision,
         character_set_catalog::text AS character_set_catalog, character_set_schema::text AS character_set_schema,
         character_set_name::text AS character_set_name, collation_catalog::text AS collation_catalog
  FROM information_schema.columns WHERE sys.user_schema(table_schema);
CREATE OR REPLACE VIEW information_schema_tsql.routines AS
  SELECT specific_catalog::text COLLATE sys.ci AS specific_catalog, specific_schema::text COLLATE sys.ci AS specific_schema,
         routine_name::text COLLATE sys.ci AS specific_name, routine_catalog::text COLLATE sys.ci AS routine_catalog,
         routine_schema::text COLLATE sys.ci AS routine_schema, routine_name::text COLLATE sys.ci AS routine_name,
         routine_type::text AS routine_type, NULL::timestamp(3) AS created, NULL::timestamp(3) AS last_altered
  FROM information_schema.routines WHERE sys.user_schema(routine_schema);
CREATE OR REPLACE VIEW information_schema_tsql.parameters AS
  SELECT p.specific_catalog::text COLLATE sys.ci AS specific_catalog, p.specific_schema::text COLLATE sys.ci AS specific_schema,
         r.routine_name::text COLLATE sys.ci AS specific_name, p.ordinal_position::integer AS ordinal_position,
         p.parameter_mode::text AS parameter_mode, p.is_result::text AS is_result, p.as_locator::text AS as_locator,
         ('@' || p.parameter_name)::text COLLATE sys.ci AS parameter_name, (sys.tsql_type(p.data_type::text)).type_name AS data_type,
         p.character_maximum_length::integer AS character_maximum_length, p.character_octet_length::integer AS character_octet_length,
         p.collation_catalog::text AS collation_catalog, p.collation_schema::text AS collation_schema, p.collation_name::text AS collation_name,
         p.character_set_catalog::text AS character_set_catalog, p.character_set_schema::text AS character_set_schema,
         p.character_set_name::text AS character_set_name, p.numeric_precision::smallint AS numeric_precision,
         p.numeric_precision_radix::smallint AS numeric_precision_radix, p.numeric_scale::integer AS numeric_scale,
         p.datetime_precision::smallint AS datetime_precision, p.interval_type::text AS interval_type,
         p.interval_precision::smallint AS interval_precision, p.udt_name::text AS user_defined_type_name
  FROM information_schema.parameters p JOIN information_schema.routines r ON r.specific_schema = p.specific_schema AND r.specific_name = p.specific_name
  WHERE sys.user_schema(p.specific_schema);
CREATE OR REPLACE VIEW information_schema_tsql.view_column_usage AS
  SELECT view_catalog::text COLLATE sys.ci AS view_catalog, view_schema::text COLLATE sys.ci AS view_schema, sys.spelled(view_name) COLLATE sys.ci AS view_name,
         table_catalog::text COLLATE sys.ci AS table_catalog, table_schema::text COLLATE sys.ci AS table_schema,
         sys.spelled(table_name) COLLATE sys.ci AS table_name, sys.spelled(column_name) COLLATE sys.ci AS column_name
  FROM information_schema.view_column_usage WHERE sys.user_schema(view_schema);
CREATE OR REPLACE VIEW information_schema_tsql.table_constraints AS
  SELECT constraint_catalog::text COLLATE sys.ci AS constraint_catalog, constraint_schema::text COLLATE sys.ci AS constraint_schema,
         constraint_name::text COLLATE sys.ci AS constraint_name, table_catalog::text COLLATE sys.ci AS table_catalog,
         table_schema::text COLLATE sys.ci AS table_schema, sys.spelled(table_name) COLLATE sys.ci AS table_name,
         constraint_type::text AS constraint_type, is_deferrable::text AS is_deferrable, initially_deferred::text AS initially_deferred
  FROM information_schema.table_constraints WHERE sys.user_schema(table_schema);
