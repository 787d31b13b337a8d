using System.Data;

namespace RepGalrenix
{
    /// <summary>
    /// Base for employee list collectors: call Abrir once, then GravarRegistro per record, then
    /// Fechar to hand the result out through the matching ref parameter.
    /// </summary>
    internal abstract class cCadEmpregados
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
                    // Header record "2" (the employees file type) is written before any data, so it
                    // always comes first.
                    GravarRegistro("2");
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
