/*
 * Data holders for a time clock device: the statistics block it reports, and the per-device record
 * of network and daylight-saving settings. GetValorCFG turns that record into the text value sent
 * for each configuration parameter.
 */
using System;
using System.Xml.Serialization;

namespace Galrenix
{
    /// <summary>
    /// Filled from the result of the statistics command and kept in tbREP.Estatisticas.
    /// </summary>
    public class tbEstatisticas
    {
        public String NumeroSerie { get; set; }
        public tbEmpregador Empregador { get; set; }
        public int QtdeEmpregados { get; set; }
        public int QtdeLancamentos { get; set; }
        public int QtdeBiometrias { get; set; }
        public int BiometriasLivres { get; set; }
        public string InicioOperacao { get; set; }
        public String UltimoRegistro { get; set; }
        public int NsrAtual { get; set; }
        public int RegistrosLivres { get; set; }
        public int TamanhoMRP { get; set; }
        public int EspacoLivre { get; set; }
        public int TipoID { get; set; }
        public String IP { get; set; }
        public int Porta { get; set; }
        public String Mascara { get; set; }
        public String Roteador { get; set; }
        public String MacAddress { get; set; }
        public String InicioHorarioVerao { get; set; }
        public String FimHorarioVerao { get; set; }
        public String HorarioAtual { get; set; }
        public int StatusPapel { get; set; }
        public int TipoLeitor { get; set; }
        public int BioModelo { get; set; }
        public int BioTipo { get; set; }
        public string BioVersaoModulo { get; set; }
        public string BioNSModulo { get; set; }
    }

    /// <summary>
    /// One configured device. Numero and Descricao identify it, and the property groups hold the
    /// network and clock settings that GetValorCFG reads.
    /// </summary>
    public class tbREP
    {
        public int Numero { get; set; }
        public string Descricao { get; set; }

        public bool Habilitado { get; set; }

        #region NetModule
            public String IP { get; set; }
            public int Porta { get; set; }
            public String Mascara { get; set; }
            public String Roteador { get; set; }
            public String Senha { get; set; }
            public int ConfirmarSenha { get; set; }
        #endregion
        #region Orion
            public int TipoID { get; set; }
            public String InicioHrVerao { get; set; }
            public String FimHrVerao { get; set; }
        #endregion

        //resultado do comando GetEstatisticas
        public tbEstatisticas Estatisticas { get; set; }

        //Resultado SetContingencia
        public int Status { get; set; }

        /// <summary>
        /// Maps each parameter to its text form. Parameters not listed below return "". A null
        /// string property throws on the cases that call a method on it.
        /// </summary>
        public String GetValorCFG(RepGalrenix.REP.eParamSetConfig Parametro)
        {
            // Dates are kept as yyyyMMdd; the device takes yyyyMMddhhmmss, so they start at
            // 00:00:00.
            switch (Parametro)
            {
                case RepGalrenix.REP.eParamSetConfig.EnderecoIP:
                    return IP;
                case RepGalrenix.REP.eParamSetConfig.PortaUDP:
                    return Porta.ToString();
                case RepGalrenix.REP.eParamSetConfig.MascaraRede:
                    return Mascara;
                case RepGalrenix.REP.eParamSetConfig.Roteador:
                    return Roteador;
                case RepGalrenix.REP.eParamSetConfig.Senha:
                    return Senha.ToString();
                case RepGalrenix.REP.eParamSetConfig.InicioHorarioVerao:
                    // An 8-character date gets six '0' characters appended to reach 14. A value
                    // already 14 or more characters long is returned unchanged.
                    return InicioHrVerao.PadRight(14, '0');
                case RepGalrenix.REP.eParamSetConfig.FimHorarioVerao:
                    return FimHrVerao.PadRight(14, '0');
                case RepGalrenix.REP.eParamSetConfig.AjusteRelogio:
                    // Built from cFormatar's date and time formatters rather than from any stored
                    // property, so it does not depend on this object's fields.
                    return cFormatar.FormatarDataAAAAMMDD() + cFormatar.FormatarHoraHHMMSS();
                default:
                    return "";
            }
            
        }

        /// <summary>
        /// Lets a list control show the device by its description.
        /// </summary>
        public override string ToString()
        {
            return Descricao;
        }
    }
}
