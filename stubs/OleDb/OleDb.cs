// STAND-IN for System.Data.OleDb, used off Windows where neither OLE DB nor the Access provider
// exists. It offers only the members Galrenix's cBD calls and hands each of them on to Npgsql, so
// the "Access database" is a PostgreSQL database and the connection string is Npgsql's. As OLE DB
// does, parameters bind by position: each @name in the SQL takes the next parameter added.
// The Access SQL functions the given SQL uses come from access.sql beside this file.
using System.Collections.Generic;
using System.Data;
using System.Text;
using Npgsql;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : IDisposable
    {
        internal readonly NpgsqlConnection Conexao;

        public OleDbConnection(string connectionString)
        {
            Conexao = new NpgsqlConnection(connectionString);
        }

        public ConnectionState State { get { return Conexao.State; } }

        public void Open() { Conexao.Open(); }

        public void Close() { Conexao.Close(); }

        public void Dispose() { Conexao.Dispose(); }

        public OleDbTransaction BeginTransaction()
        {
            return new OleDbTransaction(Conexao.BeginTransaction());
        }
    }

    public sealed class OleDbTransaction
    {
        internal readonly NpgsqlTransaction Transacao;

        internal OleDbTransaction(NpgsqlTransaction transacao)
        {
            Transacao = transacao;
        }

        public void Commit() { Transacao.Commit(); }

        public void Rollback() { Transacao.Rollback(); }
    }

    public sealed class OleDbParameter
    {
        public OleDbParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public sealed class OleDbParameterCollection
    {
        internal readonly List<OleDbParameter> Itens = new List<OleDbParameter>();

        public OleDbParameter Add(OleDbParameter value)
        {
            Itens.Add(value);
            return value;
        }
    }

    public sealed class OleDbCommand : IDisposable
    {
        public OleDbConnection Connection { get; set; }
        public string CommandText { get; set; }
        public OleDbTransaction Transaction { get; set; }
        public OleDbParameterCollection Parameters { get; } = new OleDbParameterCollection();

        public int ExecuteNonQuery()
        {
            using (NpgsqlCommand cmd = Preparar())
                return cmd.ExecuteNonQuery();
        }

        public void Dispose() { }

        /// <summary>
        /// The Npgsql command: each @name outside quotes becomes $1, $2... in order, bound to the
        /// parameters in the order they were added.
        /// </summary>
        internal NpgsqlCommand Preparar()
        {
            StringBuilder sql = new StringBuilder();
            bool aspas = false;
            int posicao = 0;

            for (int i = 0; i < CommandText.Length; i++)
            {
                char c = CommandText[i];
                if (c == '\'')
                    aspas = !aspas;

                if (c == '@' && !aspas)
                {
                    while (i + 1 < CommandText.Length && (char.IsLetterOrDigit(CommandText[i + 1]) || CommandText[i + 1] == '_'))
                        i++;
                    sql.Append('$').Append(++posicao);
                }
                else
                    sql.Append(c);
            }

            NpgsqlCommand cmd = new NpgsqlCommand(sql.ToString(), Connection.Conexao, Transaction == null ? null : Transaction.Transacao);
            foreach (OleDbParameter p in Parameters.Itens)
                cmd.Parameters.Add(new NpgsqlParameter { Value = p.Value ?? DBNull.Value });
            return cmd;
        }
    }

    public sealed class OleDbDataAdapter : IDisposable
    {
        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            SelectCommand = new OleDbCommand { CommandText = selectCommandText, Connection = selectConnection };
        }

        public OleDbCommand SelectCommand { get; set; }

        public int Fill(DataTable dataTable)
        {
            using (NpgsqlCommand cmd = SelectCommand.Preparar())
            using (NpgsqlDataAdapter da = new NpgsqlDataAdapter(cmd))
                return da.Fill(dataTable);
        }

        public void Dispose() { }
    }
}
