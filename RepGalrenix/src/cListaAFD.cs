/*
 * Collects AFD records into one delimited string. cAFD.SepararCampos splits each record into five
 * fields, which are joined with the field separator, and records are joined with the record
 * separator. Fechar hands the text out through Lista. Abrir is not overridden, so no header record
 * appears.
 */
using System;
using System.Text;
using System.Data;

namespace RepGalrenix
{
    internal class cListaAFD : cAFD
    {
        StringBuilder _lista = new StringBuilder();
        string _separadorCampo = ";";
        string _separadorRegistro = "|";

        public cListaAFD(string SeparadorCampo, string SeparadorRegistro)
        {
            try
            {
                // Empty separators keep the defaults ";" and "|", as in cListaConfiguracoes.
                if (SeparadorCampo != "")
                {
                    _separadorCampo = SeparadorCampo;
                }

                if (SeparadorRegistro != "")
                {
                    _separadorRegistro = SeparadorRegistro;
                }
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
                // The record separator goes only between records, so a single record has none and
                // no records give an empty string.
                if (_lista.Length > 0)
                {
                    _lista.Append(_separadorRegistro);
                }

                // A record shorter than 22 characters makes SepararCampos throw, and the exception
                // reaches the caller.
                _lista.Append(string.Join(_separadorCampo, SepararCampos(Registro)));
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
                Lista = _lista.ToString();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
