/*
 * Collects AFD records into a DataTable with one row per record and five string columns matching,
 * in order, the fields SepararCampos returns. Fechar hands the table out through Tabela. The Tipo
 * argument is ignored, because the TIPO column comes from the record text, and no header row is
 * added.
 */
using System;
using System.Data;

namespace RepGalrenix
{
    internal class cTabAFD : cAFD
    {
        DataTable _tabela;

        public cTabAFD()
        {
            try
            {
                _tabela = new DataTable();
                _tabela.Columns.Add("NSR", typeof(String));
                _tabela.Columns.Add("TIPO", typeof(String));
                _tabela.Columns.Add("DATA", typeof(String));
                _tabela.Columns.Add("HORA", typeof(String));
                _tabela.Columns.Add("DADOS", typeof(String));
            }
            catch
            {
                throw;
            }
        }

        public override bool GravarRegistro(byte Tipo, string Registro)
        {
            try
            {
                // Rows.Add with an object array fills columns by position, so the column order set
                // in the constructor must match SepararCampos.
                _tabela.Rows.Add(SepararCampos(Registro));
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
