/*
 * Collects configuration records as rows of a two-column string table, Parametro and Valor, and
 * hands that table back through Fechar's Tabela argument.
 */
using System;
using System.Data;

namespace RepGalrenix
{
    internal class cTabConfiguracoes: cConfiguracoes
    {
        DataTable _tabela;

        public cTabConfiguracoes()
        {
            try
            {
                _tabela = new DataTable();
                _tabela.Columns.Add("Parametro", typeof(String));
                _tabela.Columns.Add("Valor", typeof(String));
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
                // Each record must be "parameter;value". Text after a second semicolon is dropped,
                // and a record with no semicolon makes partes[1] throw IndexOutOfRangeException,
                // which propagates to the caller.
                string[] partes = Registro.Split(';');
                DataRow novaLinha = _tabela.NewRow();
                novaLinha["Parametro"] = partes[0];
                novaLinha["Valor"] = partes[1];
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
                // The caller receives the same table instance, so rows written after Fechar also
                // appear in it.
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
