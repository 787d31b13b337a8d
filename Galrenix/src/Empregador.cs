using System;

namespace Galrenix
{
    /// <summary>
    /// The employer as the import file (type 1) and the device statistics carry it.
    /// </summary>
    public class tbEmpregador
    {
        public int TipoDoc { get; set; }
        public String NumeroDoc { get; set; }
        public String CEI { get; set; }
        public String RazaoSocial { get; set; }
        public String Local { get; set; }
    }

    public class cEmpregador
    {
        private cBD _Banco;

        #region Construtor
        public cEmpregador(cBD Banco)
        {
            _Banco = Banco;
        }
        #endregion
    }
}
