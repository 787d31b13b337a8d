-- STAND-IN: what PostgreSQL lacks of the Access SQL that Galrenix's given SQL uses
-- (cPessoas.Buscar(ref DataTable)): '+' between texts joins them, and cstr() turns a value into text.
-- Nothing else of Access is emulated.
CREATE OR REPLACE FUNCTION access_concatenar(text, text) RETURNS text
    AS 'SELECT $1 || $2' LANGUAGE sql IMMUTABLE;

DROP OPERATOR IF EXISTS + (text, text);
CREATE OPERATOR + (LEFTARG = text, RIGHTARG = text, FUNCTION = access_concatenar);

CREATE OR REPLACE FUNCTION cstr(anyelement) RETURNS text
    AS 'SELECT $1::text' LANGUAGE sql IMMUTABLE;
