/*
 * Wraps one OleDb connection, an optional transaction and a queue of pending parameters that every
 * data class shares through one instance. Conectar must run before any command; BeginTrans,
 * CommitTrans and RollbackTrans then decide whether commands are grouped. AdicionarParametro fills
 * the queue, and the next LerDados or ExecutarCommand attaches it and resets it. ExecutarQuery
 * never reads the queue. The array and list overloads open their own transaction and commit or
 * roll back the whole batch. Errors are rethrown unchanged to the caller.
 */
using System;
using System.Data.OleDb;
using System.Collections;
using System.Data;

namespace Galrenix
{
    public class cBD
    {
        /// <summary>
        /// Null until Conectar runs and again after Desconectar; Status reports Closed while it is
        /// null.
        /// </summary>
        private OleDbConnection _cn;
        /// <summary>
        /// Non-null only between BeginTrans and a commit or rollback; every command or reader built
        /// meanwhile is enlisted in it.
        /// </summary>
        private OleDbTransaction _tr;

        public string ConnectionString { get; set; }

        public ConnectionState Status
        {
            get
            {
                if (_cn != null)
                    return _cn.State;
                else
                    return ConnectionState.Closed;
            }
        }

        /// <summary>
        /// Holds parameters until the next LerDados or ExecutarCommand. OleDb binds parameters by
        /// position, so queue them right before that call and in the order their placeholders
        /// appear in the SQL.
        /// </summary>
        private ArrayList Parameters = new ArrayList();

        public cBD(string ConnectionString)
        {
            this.ConnectionString = ConnectionString;
        }

        /// <summary>
        /// Requires Conectar first. Commit and rollback clear _tr, so later commands run outside
        /// the finished transaction.
        /// </summary>
        public void BeginTrans()
        {
            try
            {
                _tr = _cn.BeginTransaction();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void CommitTrans()
        {
            try
            {
                _tr.Commit();
                _tr = null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void RollbackTrans()
        {
            try
            {
                _tr.Rollback();
                _tr = null;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Each call closes the connection that is open and opens a new one.
        /// </summary>
        public void Conectar()
        {
            try
            {
                // Dropping any earlier connection first means a second Conectar does not leave the
                // old one open.
                Desconectar();
                _cn = new OleDbConnection(ConnectionString);
                _cn.Open();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs one statement with no queued parameters; anything already queued stays for the next
        /// LerDados or ExecutarCommand.
        /// </summary>
        public void ExecutarQuery(string cmdSQL)
        {
            try
            {
                using (OleDbCommand cmd = new OleDbCommand())
                {
                    cmd.Connection = _cn;
                    cmd.CommandText = cmdSQL;

                    if (_tr != null)
                        cmd.Transaction = _tr;

                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The first statement that throws ends the loop, and the catch rolls back the whole batch
        /// and rethrows, so either every statement is committed or none is. An empty array just
        /// opens and commits an empty transaction.
        /// </summary>
        public void ExecutarQuery(string[] cmdSQL)
        {
            try
            {
                BeginTrans();

                foreach (string cmd in cmdSQL)
                {
                    try
                    {
                        ExecutarQuery(cmd);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }

                CommitTrans();
            }
            catch (Exception)
            {
                // Without a transaction (BeginTrans failed) there is nothing to roll back.
                if (_tr != null)
                    RollbackTrans();
                throw;
            }
        }

        /// <summary>
        /// Works like the array overload, but each element is cast to string, so a non-string
        /// element throws and rolls the batch back.
        /// </summary>
        public void ExecutarQuery(ArrayList cmdSQL)
        {
            try
            {
                BeginTrans();

                foreach (string cmd in cmdSQL)
                {
                    try
                    {
                        ExecutarQuery(cmd);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }

                CommitTrans();
            }
            catch (Exception)
            {
                // Without a transaction (BeginTrans failed) there is nothing to roll back.
                if (_tr != null)
                    RollbackTrans();
                throw;
            }
        }

        /// <summary>
        /// Fills a new DataTable through the open connection, consuming the queued parameters and
        /// joining the current transaction if one is open.
        /// </summary>
        public DataTable LerDados(string cmdSQL)
        {
            try
            {
                using (OleDbDataAdapter da = new OleDbDataAdapter(cmdSQL, _cn))
                {
                    DataTable tabela = new DataTable();

                    foreach (OleDbParameter Parametro in Parameters)
                    {
                        da.SelectCommand.Parameters.Add(Parametro);
                    }

                    // Starting a fresh list keeps these parameters from being attached again to
                    // the next command.
                    Parameters = new ArrayList();

                    if (_tr != null)
                        da.SelectCommand.Transaction = _tr;

                    da.Fill(tabela);

                    return tabela;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void AdicionarParametro(string Nome, object Valor)
        {
            Parameters.Add(new OleDbParameter(Nome, Valor));
        }

        public void ExecutarCommand(string sql)
        {
            try
            {
                using (OleDbCommand cmd = new OleDbCommand())
                {
                    cmd.Connection = _cn;
                    cmd.CommandText = sql;

                    foreach (OleDbParameter Parametro in Parameters)
                    {
                        cmd.Parameters.Add(Parametro);
                    }

                    // Clearing the queue after use means each command sees only the parameters
                    // queued since the previous LerDados or ExecutarCommand.
                    Parameters = new ArrayList();

                    if (_tr != null)
                        cmd.Transaction = _tr;

                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void Desconectar()
        {
            try
            {
                if (_cn != null)
                {
                    // Only an open connection is closed and disposed; in any other state the
                    // reference is just dropped.
                    if (_cn.State == ConnectionState.Open)
                    {
                        _cn.Close();
                        _cn.Dispose();
                    }

                    _cn = null;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
