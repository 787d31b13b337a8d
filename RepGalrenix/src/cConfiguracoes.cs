/*
 * Base for configuration record sinks. Abrir stores the header flag and, when the flag is set,
 * writes the record "3" through the subclass's GravarRegistro, so Abrir must be called before any
 * other record is written.
 */
using System.Data;

namespace RepGalrenix
{
    internal abstract class cConfiguracoes
    {
        protected bool AdicionarCabecalho;
        abstract public bool GravarRegistro(string Registro);
        abstract public bool Fechar(ref DataTable Tabela, ref string Lista);

        public void Abrir(bool AdicionarCabecalho)
        {
            try
            {
                this.AdicionarCabecalho = AdicionarCabecalho;
                if (this.AdicionarCabecalho)
                {
                    GravarRegistro("3");
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
