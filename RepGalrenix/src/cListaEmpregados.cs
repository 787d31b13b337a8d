/*
 * Collects employee records into one delimited string, replacing each ';' inside a record with the
 * chosen field separator and joining records with the record separator. Empty separators keep ';'
 * and '|'. Fechar hands the text out through Lista. When Abrir asks for a header, the first entry
 * is "2".
 */
using System;
using System.Text;
using System.Data;

namespace RepGalrenix
{
    internal class cListaEmpregados : cCadEmpregados
    {
        StringBuilder _lista = new StringBuilder();
        string _separadorCampo = ";";
        string _separadorRegistro = "|";

        public cListaEmpregados(string SeparadorCampo, string SeparadorRegistro)
        {
            try
            {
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

        public override bool GravarRegistro(string Registro)
        {
            try
            {
                // Separator only goes between records, so the first record has none before it,
                // e.g. "PIS;Nome;Cracha;Biometria|...".
                if (!_lista.ToString().Equals(""))
                {
                    _lista.Append(_separadorRegistro);
                }

                // With field separator ",", the record "A;B;C;D" becomes "A,B,C,D". Every ';' is
                // replaced, including any that is part of a field's text.
                _lista.Append(Registro.Replace(";", _separadorCampo));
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
                // The builder is not cleared, so a later Fechar returns the same text again.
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
