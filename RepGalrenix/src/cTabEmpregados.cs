/*
 * Collects employee records into a DataTable with PIS, Nome, Cracha and Biometria string columns,
 * one row per record split on ';', and hands the table out through Tabela in Fechar. No text is
 * produced, so Lista is left untouched.
 */
using System;
using System.Data;

namespace RepGalrenix
{
    internal class cTabEmpregados : cCadEmpregados
    {
        DataTable _tabela;

        public cTabEmpregados()
        {
            try
            {
                _tabela = new DataTable();
                _tabela.Columns.Add("PIS", typeof(String));
                _tabela.Columns.Add("Nome", typeof(String));
                _tabela.Columns.Add("Cracha", typeof(String));
                _tabela.Columns.Add("Biometria", typeof(String));
            }
            catch
            {
                throw;
            }
        }

        public override bool GravarRegistro(string Registro)
        {
            try
            {
                // Record is "PIS;Nome;Cracha;Biometria", as REP.LerEmpregados hands it on.
                string[] partes = Registro.Split(';');
                // A record with fewer than four ';'-separated fields throws
                // IndexOutOfRangeException before any row is added, and that exception is
                // rethrown. Fields beyond the fourth are ignored.
                DataRow novaLinha = _tabela.NewRow();
                novaLinha["PIS"] = partes[0];
                novaLinha["Nome"] = partes[1];
                novaLinha["Cracha"] = partes[2];
                novaLinha["Biometria"] = partes[3];
                _tabela.Rows.Add(novaLinha);
                return true;
            }
            catch
            {
                throw;
            }
        }

        public override bool Fechar(ref DataTable Tabela, ref string Lista)
        {
            try
            {
                // The caller receives the table itself, not a copy, so rows added afterwards also
                // show up there.
                Tabela = _tabela;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

    }
}
