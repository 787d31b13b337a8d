/*
 * Stores and reads named settings as parameter/value text pairs in the Configuracoes table through
 * a shared cBD connection. Buscar fills ListaCFG, and Existe, IncluirCFG, AlterarCFG and
 * ExcluirCFG each run a single statement against the table. The conversion methods turn a card
 * reader or biometric setting into one semicolon-separated Valor and split such a value back into
 * typed fields. Failures are caught, the message is stored in errMessage, and the method returns
 * false instead of throwing.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Data;
using RepGalrenix;

namespace Galrenix
{
    /// <summary>
    /// Biometric setting unpacked from one Configuracoes row by GetBiometria; QualCadastro and
    /// QualBusca stay as text and default to "0,0,0" when absent.
    /// </summary>
    public class tbConfigBiometria
    {
        public string Parametro { get; set; }
        public int Numero { get; set; }
        public string Descricao { get; set; }
        public string QualCadastro { get; set; }
        public string QualBusca { get; set; }

        public override string ToString()
        {
            return Descricao;
        }
    }
    /// <summary>
    /// Card reader setting unpacked from one Configuracoes row by GetLeitorApoio; the four fields
    /// after Parametro are positions 0 to 3 of the stored Valor.
    /// </summary>
    public class tbConfigLeitorApoio
    {
        public string Parametro { get; set; }
        public int Numero { get; set; }
        public string Descricao { get; set; }
        public int PortaSerial { get; set; }
        public string Configuracoes { get; set; }

        public override string ToString()
        {
            return Descricao;
        }
    }
    
    /// <summary>
    /// One row of the Configuracoes table, and the form every setting takes when it is stored.
    /// </summary>
    public class tbConfiguracoes
    { 
        public string Parametro { get; set; }
        public string Valor { get; set; }
    }
    public class cConfiguracoes
    {
        /// <summary>
        /// Connection supplied by the caller; every query and command of this instance goes through
        /// it.
        /// </summary>
        private cBD _Banco;
        /// <summary>
        /// Set to the exception message when a method fails. Buscar, BuscarCFG and Existe reset it
        /// to "" when they start.
        /// </summary>
        public string errMessage;

        /// <summary>
        /// Result of the last Buscar call, ordered by cfgParametro; it is replaced, not appended
        /// to, on each search.
        /// </summary>
        public List<tbConfiguracoes> ListaCFG { get; set; }


        #region Construtor
        public cConfiguracoes(cBD Banco)
        {
            _Banco = Banco;
            ListaCFG = new List<tbConfiguracoes>();
        }
        #endregion

        #region "Buscas"

        public bool Buscar()
        {
            return BuscarCFG("SELECT * FROM Configuracoes");
        }
        /// <summary>
        /// LIKE with % on both sides matches every parameter that contains the text anywhere, so
        /// "Bio" finds "Biometria1" and "LeitorBio".
        /// </summary>
        public bool Buscar(String Parametro)
        {
            return BuscarCFG("SELECT * FROM Configuracoes WHERE cfgParametro LIKE " + cFormatar.Aspa("%" + Parametro + "%"));
        }
        /// <summary>
        /// Takes a statement without ORDER BY, because the clause is appended here. It returns
        /// false both when there are no rows and on error; an empty errMessage tells the two apart.
        /// </summary>
        private bool BuscarCFG(String CmdSQL)
        {
            try
            {
                errMessage = "";
                CmdSQL += " ORDER BY cfgParametro";
                DataTable dt = _Banco.LerDados(CmdSQL);

                // The list is replaced before the row count is checked, so an empty result leaves
                // ListaCFG empty. A failure in LerDados leaves the previous list in place.
                ListaCFG = new List<tbConfiguracoes>();
                if (dt.Rows.Count == 0)
                    return false;

                tbConfiguracoes Cfg;
                foreach (DataRow dr in dt.Rows)
                {
                    Cfg = new tbConfiguracoes();
                    Cfg.Parametro = cFormatar.VerificarCampoSTR(dr["cfgParametro"]);
                    Cfg.Valor = cFormatar.VerificarCampoSTR(dr["cfgValor"]);
                    ListaCFG.Add(Cfg);
                }
                return true;
            }
            catch (Exception Erro)
            {
                errMessage = Erro.Message;
                return false;
            }
        }
        #endregion

        #region "Verificar"
        /// <summary>
        /// Exact match, unlike Buscar(String). True only when the query succeeds and returns at
        /// least one row.
        /// </summary>
        public bool Existe(String Parametro)
        {
            try
            {
                String CmdSQL;
                errMessage = "";

                CmdSQL = "SELECT * FROM Configuracoes WHERE cfgParametro = " + cFormatar.Aspa(Parametro);
                DataTable dt = _Banco.LerDados(CmdSQL);

                if (dt.Rows.Count == 0)
                    return false;
            }
            catch (Exception Erro)
            {
                errMessage = Erro.Message;
                return false;
            }

            return true;
        }

        #endregion

        #region "Inclusao"
        public bool IncluirCFG(tbConfiguracoes Cfg)
        {
            try
            {
                String CmdSQL;

                CmdSQL = "INSERT INTO Configuracoes ( cfgParametro, cfgValor) VALUES (" +
                         cFormatar.Aspa(Cfg.Parametro) + "," + cFormatar.Aspa(Cfg.Valor) + ")";
                _Banco.ExecutarQuery(CmdSQL);
                return true;
            }
            catch (Exception Erro)
            {
                errMessage = Erro.Message;
                return false;
            }
        }
        #endregion

        #region "Alteração"
        /// <summary>
        /// Only cfgValor changes; cfgParametro is the key in the WHERE clause and cannot be renamed
        /// here.
        /// </summary>
        public bool AlterarCFG(tbConfiguracoes Cfg)
        {
            try
            {
                String CmdSQL;

                CmdSQL = "UPDATE Configuracoes SET cfgValor = " + cFormatar.Aspa(Cfg.Valor) + " WHERE cfgParametro = " + cFormatar.Aspa(Cfg.Parametro);
                _Banco.ExecutarQuery(CmdSQL);
                return true;
            }
            catch (Exception Erro)
            {
                errMessage = Erro.Message;
                return false;
            }
        }
        #endregion

        #region "Exclusão"
        public bool ExcluirCFG(tbConfiguracoes Cfg)
        {
            try
            {
                String CmdSQL;

                CmdSQL = "DELETE FROM Configuracoes WHERE cfgParametro = @cfgParametro";
                // The parameter is registered on _Banco before ExecutarCommand runs the statement
                // that names @cfgParametro.
                _Banco.AdicionarParametro("@cfgParametro", Cfg.Parametro);
                _Banco.ExecutarCommand(CmdSQL);

                return true;
            }
            catch (Exception Erro)
            {
                errMessage = Erro.Message;
                return false;
            }
        }
        #endregion

        #region "Conversão"
        /// <summary>
        /// Packs a reader setting into Valor as Numero;Descricao;PortaSerial;Configuracoes. For
        /// example, 2, "Entrada", 3 and "9600" become "2;Entrada;3;9600". GetLeitorApoio reads the
        /// same order back.
        /// </summary>
        public tbConfiguracoes GetValorConfiguracao(tbConfigLeitorApoio CfgLei)
        {
            tbConfiguracoes Result = new tbConfiguracoes();
            Result.Parametro = CfgLei.Parametro;
            Result.Valor = String.Format("{0};{1};{2};{3}", CfgLei.Numero, CfgLei.Descricao, CfgLei.PortaSerial, CfgLei.Configuracoes);
            
            return Result;
        }
        /// <summary>
        /// Packs a biometric setting as Numero;Descricao;QualCadastro;QualBusca, the order
        /// GetBiometria expects.
        /// </summary>
        public tbConfiguracoes GetValorConfiguracao(tbConfigBiometria CfgBio)
        {
            tbConfiguracoes Result = new tbConfiguracoes();
            Result.Parametro = CfgBio.Parametro;
            Result.Valor = String.Format("{0};{1};{2};{3}", CfgBio.Numero, CfgBio.Descricao, CfgBio.QualCadastro, CfgBio.QualBusca);
            
            return Result;
        }

        /// <summary>
        /// Reverses GetValorConfiguracao. The round trip holds only while no field contains ';',
        /// since each ';' starts a new position.
        /// </summary>
        public tbConfigLeitorApoio GetLeitorApoio(tbConfiguracoes CFG)
        {
            tbConfigLeitorApoio Result = new tbConfigLeitorApoio();
            // Split always yields at least one element, so Valores[0] exists even for "". A null
            // Valor throws here, and the exception is not caught.
            String[] Valores = CFG.Valor.Split(';');
            Result.Parametro = CFG.Parametro;
            Result.Numero = cFormatar.VerificarCampoINT(Valores[0]);
            // Missing trailing positions fall back to defaults. "5" alone gives Numero from "5",
            // Descricao "NÃO INFORMADO", PortaSerial 0 and Configuracoes "".
            Result.Descricao = (Valores.Length > 1 ? cFormatar.VerificarCampoSTR(Valores[1]) : "NÃO INFORMADO");
            Result.PortaSerial = (Valores.Length > 2 ? cFormatar.VerificarCampoINT(Valores[2]) : 0);
            Result.Configuracoes = (Valores.Length > 3 ? cFormatar.VerificarCampoSTR(Valores[3]) : "");

            return Result;
        }

        /// <summary>
        /// Converts each row in order, with no filtering, so the result has as many items as the
        /// input list.
        /// </summary>
        public List <tbConfigLeitorApoio> GetLeitorApoio( List<tbConfiguracoes> ListaCFG)
        {
            List<tbConfigLeitorApoio> Result = new List<tbConfigLeitorApoio>();
            foreach (tbConfiguracoes Cfg in ListaCFG)
            {
                Result.Add(GetLeitorApoio(Cfg));
            }

            return Result;
        }
        
        public tbConfigBiometria GetBiometria(tbConfiguracoes CFG)
        {
            tbConfigBiometria Result = new tbConfigBiometria();
            String[] Valores = CFG.Valor.Split(';');
            Result.Parametro = CFG.Parametro;
            Result.Numero = cFormatar.VerificarCampoINT(Valores[0]);
            Result.Descricao = (Valores.Length > 1 ? cFormatar.VerificarCampoSTR(Valores[1]) : "NÃO INFORMADO");
            // "5;Digital" gives QualCadastro and QualBusca "0,0,0"; a fourth position sets
            // QualBusca only.
            Result.QualCadastro = (Valores.Length > 2 ? cFormatar.VerificarCampoSTR(Valores[2]) : "0,0,0");
            Result.QualBusca = (Valores.Length > 3 ? cFormatar.VerificarCampoSTR(Valores[3]) : "0,0,0");

            return Result;
        }

        /// <summary>
        /// Same one-to-one conversion as the list form of GetLeitorApoio, applied to biometric
        /// settings.
        /// </summary>
        public List<tbConfigBiometria> GetBiometria(List<tbConfiguracoes> ListaCFG)
        {
            List<tbConfigBiometria> Result = new List<tbConfigBiometria>();
            foreach (tbConfiguracoes Cfg in ListaCFG)
            {
                Result.Add(GetBiometria(Cfg));
            }

            return Result;
        }

        #endregion
    }
}
