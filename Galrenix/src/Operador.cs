/*
 * Manages operator accounts in the Operador table through a shared cBD connection: listing,
 * existence check, insert, update, delete and a login lookup by oprCodigo. Each permission flag is
 * written as 1 or 0 and read back as true only when the column converts to 1. Failures are caught
 * and reported through errMessage with a false return. Login fills the caller's tbOperador in
 * place, so the same object carries the code in and the stored data out.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Data;

namespace Galrenix
{
    /// <summary>
    /// One operator account. Codigo is the key used by every lookup, update and delete, and the
    /// Pode flags are the permissions kept as 0/1 columns.
    /// </summary>
    public class tbOperador
    {
        public String Codigo { get; set; }
        public String Nome { get; set; }
        public String Senha { get; set; }
        public bool PodeEMP { get; set; }
        public bool PodePES { get; set; }
        public bool PodeREP { get; set; }
        public bool PodeEnviar { get; set; }
        public bool PodeReceber { get; set; }
        public bool PodeOPR { get; set; }
        public bool PodeCFG { get; set; }
    }
    /// <summary>
    /// Same error pattern as cConfiguracoes: no exception escapes a public data method, and
    /// errMessage holds the last failure text.
    /// </summary>
    public class cOperador
    {
        private cBD _Banco;
        public string errMessage;

        /// <summary>
        /// Filled by Buscar in oprCodigo order and replaced on every call.
        /// </summary>
        public List<tbOperador> ListaOPR { get; set; }

        

        #region Construtor
        public cOperador(cBD Banco)
        {
            _Banco = Banco;
            ListaOPR = new List<tbOperador>();
        }
        #endregion

        #region "Buscas"
        /// <summary>
        /// Returns false with ListaOPR empty when the table has no rows, false on error, and true
        /// otherwise.
        /// </summary>
        public bool Buscar()
        {
            try
            {
                String CmdSQL;
                errMessage = "";

                CmdSQL = "SELECT * FROM Operador ORDER BY oprCodigo";
                DataTable dt = _Banco.LerDados(CmdSQL);

                ListaOPR = new List<tbOperador>();
                if (dt.Rows.Count == 0)
                    return false;

                tbOperador OPR;
                foreach (DataRow dr in dt.Rows)
                {
                    OPR = new tbOperador();
                    OPR.Codigo = cFormatar.VerificarCampoSTR(dr["oprCodigo"]);
                    OPR.Nome = cFormatar.VerificarCampoSTR(dr["oprNome"]);
                    OPR.Senha = cFormatar.VerificarCampoSTR(dr["oprSenha"]);
                    // Only a value of 1 grants a permission, so a column holding 2 or a value that
                    // does not convert to 1 gives false.
                    OPR.PodeEMP = (cFormatar.VerificarCampoINT(dr["oprPodeEMP"]) == 1);
                    OPR.PodePES = (cFormatar.VerificarCampoINT(dr["oprPodePES"]) == 1);
                    OPR.PodeREP = (cFormatar.VerificarCampoINT(dr["oprPodeREP"]) == 1);
                    OPR.PodeEnviar = (cFormatar.VerificarCampoINT(dr["oprPodeEnviar"]) == 1);
                    OPR.PodeReceber = (cFormatar.VerificarCampoINT(dr["oprPodeReceber"]) == 1);
                    OPR.PodeOPR = (cFormatar.VerificarCampoINT(dr["oprPodeOPR"]) == 1);
                    OPR.PodeCFG = (cFormatar.VerificarCampoINT(dr["oprPodeCFG"]) == 1);
                    ListaOPR.Add(OPR);
                }
            }
            catch (Exception Erro)
            {
                errMessage = Erro.Message;
                return false;
            }

            return true;
        }
        #endregion

        #region "Verificar"
        /// <summary>
        /// Only OPR.Codigo is used. True when at least one row has that exact code.
        /// </summary>
        public bool Existe(tbOperador OPR)
        {
            try
            {
                String CmdSQL;
                errMessage = "";

                CmdSQL = "SELECT oprCodigo FROM Operador WHERE oprCodigo = " + cFormatar.Aspa(OPR.Codigo);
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

        #region "Exclusão"
        /// <summary>
        /// Deletes by oprCodigo alone, so the other fields of OPR are ignored.
        /// </summary>
        public bool ExcluirOPR(tbOperador OPR)
        {
            try
            {
                String CmdSQL;

                CmdSQL = "DELETE FROM Operador WHERE oprCodigo = " + cFormatar.Aspa(OPR.Codigo);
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

        #region "Inclusao"
        public bool IncluirOPR(tbOperador OPR)
        {
            try
            {
                String CmdSQL;

                // Booleans are written as 1 or 0 in the column order listed, matching the == 1
                // test used when they are read back.
                CmdSQL = "INSERT INTO Operador ( oprCodigo, oprNome, oprSenha, " +
                                                "oprPodeEMP, oprPodePES, oprPodeREP, oprPodeEnviar, " +
                                                "oprPodeReceber, oprPodeOPR, oprPodeCFG) VALUES (" +
                          cFormatar.Aspa(OPR.Codigo) + "," +
                          cFormatar.Aspa(OPR.Nome) + "," +
                          cFormatar.Aspa(OPR.Senha) + "," +
                          (OPR.PodeEMP ? 1 : 0) + "," +
                          (OPR.PodePES ? 1 : 0) + "," +
                          (OPR.PodeREP ? 1 : 0) + "," +
                          (OPR.PodeEnviar ? 1 : 0) + "," +
                          (OPR.PodeReceber ? 1 : 0) + "," +
                          (OPR.PodeOPR ? 1 : 0) + "," +
                          (OPR.PodeCFG ? 1 : 0) + ")";
              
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
        public bool AlterarOPR(tbOperador OPR)
        {
            try
            {
                String CmdSQL;

                // Every column except oprCodigo is overwritten with the values in OPR, including
                // oprSenha. Passing an object with Senha unset writes that value too.
                CmdSQL = "UPDATE Operador SET oprNome = " + cFormatar.Aspa(OPR.Nome) +
                               ", oprSenha = " + cFormatar.Aspa(OPR.Senha) +
                               ", oprPodeEMP = " + (OPR.PodeEMP ? 1 : 0) +
                               ", oprPodePES = " + (OPR.PodePES ? 1 : 0) +
                               ", oprPodeREP = " + (OPR.PodeREP ? 1 : 0) +
                               ", oprPodeEnviar = " + (OPR.PodeEnviar ? 1 : 0) +
                               ", oprPodeReceber = " + (OPR.PodeReceber ? 1 : 0) +
                               ", oprPodeOPR = " + (OPR.PodeOPR ? 1 : 0) +
                               ", oprPodeCFG = " + (OPR.PodeCFG ? 1 : 0) +
                         " WHERE oprCodigo = " + cFormatar.Aspa(OPR.Codigo);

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

        #region "Dados Válidos"
        /// <summary>
        /// Only checks that Codigo is neither null nor empty. On success errMessage is left as it
        /// was.
        /// </summary>
        public bool DadosValidos(tbOperador OPR)
        {
            if (String.IsNullOrEmpty(OPR.Codigo))
            {
                errMessage = "Informe o operador!";
                return false;
            }

            return true;
        }
        /// <summary>
        /// Mensagem receives errMessage as it stands, which the first overload sets only on
        /// failure. A valid operator can therefore come back with a message left over from an
        /// earlier call.
        /// </summary>
        public bool DadosValidos(tbOperador OPR, ref String Mensagem)
        {
            bool Result;
            Result = DadosValidos(OPR);
            Mensagem = errMessage;
            return Result;
        }
        #endregion

        #region "Login"
        /// <summary>
        /// Looks up by code only and does not compare passwords. On success it copies the stored
        /// password, name and all seven flags into OPR, overwriting whatever the caller had put in
        /// OPR.Senha, so keep a copy of the typed value if it is needed afterwards.
        /// </summary>
        public bool Login(tbOperador OPR)
        {
            try
            {
                String CmdSQL;

                CmdSQL = "SELECT * FROM Operador WHERE oprCodigo = " + cFormatar.Aspa(OPR.Codigo);
                DataTable dt = _Banco.LerDados(CmdSQL);
                // An unknown code sets its own message rather than an exception text; both cases
                // return false.
                if (dt.Rows.Count == 0)
                {
                    errMessage = "Operador não existe!";
                    return false;
                }
                else
                {
                    // Only the first row is read, since oprCodigo is treated as unique here.
                    OPR.Senha = cFormatar.VerificarCampoSTR(dt.Rows[0]["oprSenha"]);
                    OPR.Nome = cFormatar.VerificarCampoSTR(dt.Rows[0]["oprNome"]);
                    OPR.PodeCFG = (cFormatar.VerificarCampoINT(dt.Rows[0]["oprPodeCFG"]) == 1);
                    OPR.PodeEMP = (cFormatar.VerificarCampoINT(dt.Rows[0]["oprPodeEMP"]) == 1);
                    OPR.PodeEnviar = (cFormatar.VerificarCampoINT(dt.Rows[0]["oprPodeEnviar"]) == 1);
                    OPR.PodeOPR = (cFormatar.VerificarCampoINT(dt.Rows[0]["oprPodeOPR"]) == 1);
                    OPR.PodePES = (cFormatar.VerificarCampoINT(dt.Rows[0]["oprPodePES"]) == 1);
                    OPR.PodeReceber = (cFormatar.VerificarCampoINT(dt.Rows[0]["oprPodeReceber"]) == 1);
                    OPR.PodeREP = (cFormatar.VerificarCampoINT(dt.Rows[0]["oprPodeREP"]) == 1);
                }
            }
            catch (Exception Erro)
            {
                errMessage = Erro.Message;
                return false;
            }

            return true;
        }
        #endregion

    }
}
