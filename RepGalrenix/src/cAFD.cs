using System.Data;

namespace RepGalrenix
{
    /// <summary>
    /// Base for AFD collectors (layout of Portaria MTE 1510/2009): call Abrir once, then
    /// GravarRegistro per record, then Fechar to hand the result out through the matching ref
    /// parameter.
    /// </summary>
    internal abstract class cAFD
    {
        abstract public bool GravarRegistro(byte Tipo, string Registro);
        abstract public bool Fechar(ref DataTable Tabela, ref string Lista);

        /// <summary>
        /// Only the file carries the type-1 header; the table and the list hold the records alone.
        /// </summary>
        public virtual void Abrir(string Cabecalho, string DataInicial, string DataFinal)
        {
        }

        /// <summary>
        /// Splits a record into NSR, TIPO, DATA (turned from DDMMAAAA into AAAAMMDD), HORA and
        /// DADOS, the rest of the record.
        /// </summary>
        protected string[] SepararCampos(string Registro)
        {
            string Data = Registro.Substring(10, 8);

            return new string[] {
                Registro.Substring(0, 9),
                Registro.Substring(9, 1),
                Data.Substring(4, 4) + Data.Substring(2, 2) + Data.Substring(0, 2),
                Registro.Substring(18, 4),
                Registro.Substring(22) };
        }
    }
}
