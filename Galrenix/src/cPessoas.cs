/*
 * Loads, checks and changes rows of the Pessoas table through cBD, turning each row into a
 * tbPessoas with a PIS padded to 12 digits and writing that padded form back to the table when it
 * differs. Validation checks that the PIS is numeric, non-zero and has a correct check digit, and
 * that a name is given. Badge (Cracha) use is checked against other people. Each change can be
 * logged to one XML file per enabled tbREP through cBancoXML. Most methods catch exceptions,
 * return false and leave the text in the shared errMessage field for the caller to read.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace Galrenix
{
    public class cPessoas
    {
        private cBD _Banco;
        public List<tbPessoas> ListaPES { get; set; }
        /// <summary>
        /// Holds the exception message or validation text from the last failing call. Buscar,
        /// Existe and CrachaEmUso clear it first; the other methods only overwrite it on failure.
        /// </summary>
        public string errMessage;
        /// <summary>
        /// Prefix for the XML log file names; LogarPES appends REP.Numero to it.
        /// </summary>
        public const string NomeArquivo = "REP";    

   		public cPessoas(cBD Banco)
		{
			_Banco = Banco;
            ListaPES = new List<tbPessoas>();
        }

        /// <summary>
        /// Rebuilds ListaPES from every row ordered by PIS. It returns false both on an empty table
        /// and on an error; only errMessage tells the two apart.
        /// </summary>
        public bool Buscar()
        {
            try
            {
                errMessage = "";
                string Query = "SELECT * FROM Pessoas ORDER BY pesPIS";
                DataTable dt = _Banco.LerDados(Query);
                ListaPES = new List<tbPessoas>();
                if (dt.Rows.Count == 0) return false;

                foreach (DataRow row in dt.Rows)
                {
                    tbPessoas PES = new tbPessoas();
                    string pis = cFormatar.VerificarCampoSTR(row["pesPIS"]);
                    PES.PIS = pis;
                    // The PIS setter left-pads with zeros to 12 characters, so a stored
                    // "12345678900" reads back as "012345678900". When they differ, the row is
                    // rewritten so the table keeps the 12-digit form.
                    if (PES.PIS.CompareTo(pis) != 0)
                        UpdatePIScom12(pis, PES.PIS);
                    PES.Cracha = cFormatar.VerificarCampoSTR(row["pesCracha"]);
                    PES.Nome = cFormatar.VerificarCampoSTR(row["pesNome"]);
                    // Only the value 1 counts as true; DBNull reads as 0 and gives false.
                    PES.UsaBiometria = cFormatar.VerificarCampoINT(row["pesPossuiBio"]) == 1 ? true : false;
                    ListaPES.Add(PES); 
                }

                return true;
            }
            catch (Exception ex)
            {
                errMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Errors are recorded in errMessage but not rethrown, so Buscar keeps loading the
        /// remaining rows.
        /// </summary>
        private void UpdatePIScom12(string PISOld, string PISNew)
        {
            try
            {
                string Query = "UPDATE Pessoas SET pesPIS = " + cFormatar.Aspa(PISNew) + " WHERE pesPIS = " + cFormatar.Aspa(PISOld);
                _Banco.ExecutarQuery(Query);
            }
            catch (Exception ex)
            {
                errMessage = ex.Message;
            }
        }

        public bool Buscar(ref DataTable dt)
        {
            try
            {
                errMessage = "";
                // Pads pesPIS to 12 digits in the query itself and returns pesPossuiBio as text.
                // It returns true even when no rows come back.
                string Query = "SELECT right('000000000000' + pesPIS,12) as PIS, pesNome,pesCracha, cstr(pesPossuiBio) as pesPossuiBio FROM Pessoas";
                dt = _Banco.LerDados(Query);

                return true;
            }
            catch (Exception ex)
            {
                errMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Compares the PIS as text, so the stored value must be in the same 12-digit form that the
        /// PIS property produces.
        /// </summary>
        public bool Existe(tbPessoas PES)
        {
            try
            {
                errMessage = "";
                string Query = "SELECT pesPIS FROM Pessoas WHERE pesPIS = " + cFormatar.Aspa(PES.PIS);
                DataTable RES = _Banco.LerDados(Query);

                // Verificar se existe o registro
                if (RES.Rows.Count == 0)
                    return false;
                else
                    return true;

            }
            catch (Exception ex)
            {
                errMessage = ex.Message;
                return false;
            }

        }

        public bool ExcluirPES(tbPessoas PES)
        {
            try
            {
                string Query = "DELETE FROM Pessoas WHERE pesPIS = " + cFormatar.Aspa(PES.PIS);

                _Banco.ExecutarQuery(Query);

                return true;
            }
            catch (Exception ex)
            {
                errMessage = ex.Message;
                return false;
            }
        }

        public bool IncluirPES(tbPessoas PES)
        {
            try
            {
                // UsaBiometria is stored as 1 or 0, matching the test in Buscar.
                string Query = "INSERT INTO Pessoas ( pesPIS, pesNome, pesCracha, pesPossuiBio) VALUES (" 
                    + cFormatar.Aspa(PES.PIS) + "," + cFormatar.Aspa(PES.Nome) + "," + cFormatar.Aspa(PES.Cracha) + "," + (PES.UsaBiometria ? 1 : 0) + ")";

                _Banco.ExecutarQuery(Query);
                return true;
            }
            catch (Exception ex)
            {
                errMessage = ex.Message;
                return false;
            }
        }

        public bool AlterarPES(tbPessoas PES)
        {
            try
            {
                // PIS is the row key and is not updated here; changing it means deleting and
                // inserting.
                string Query = "UPDATE Pessoas SET pesCracha = " + cFormatar.Aspa(PES.Cracha) + ", pesNome = " + cFormatar.Aspa(PES.Nome)
                    + ", pesPossuiBio = " + (PES.UsaBiometria ? 1 : 0) + " WHERE pesPIS = " + cFormatar.Aspa(PES.PIS);

                _Banco.ExecutarQuery(Query);
                return true;
            }
            catch (Exception ex)
            {
                errMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure, leaving its message in
        /// errMessage. On success, errMessage is left as it was.
        /// </summary>
        public bool DadosValidos(tbPessoas PES)
        {
            // PIS
            if (string.IsNullOrEmpty(PES.PIS))
            {
                errMessage = "Informe o PIS!";
                return false;
            }

            long lValor;
            if (!long.TryParse(PES.PIS, out lValor))
            {
                errMessage = "Informe um PIS válido! (apenas números)";
                return false;
            }

            // A PIS made only of zeros passes TryParse, so it is rejected here.
            if (long.Parse(PES.PIS).Equals(0))
            {
                errMessage = "Informe um PIS válido!";
                return false;
            }

            if (!PISValido(PES.PIS))
            {
                errMessage = "PIS inválido!";
                return false;
            }

            // Nome
            if (string.IsNullOrEmpty(PES.Nome))
            {
                errMessage = "Informe o Nome!";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mensagem receives errMessage, which after a successful check can still hold text from an
        /// earlier call.
        /// </summary>
        public bool DadosValidos(tbPessoas PES, ref string Mensagem)
        {
            bool RetorValidaDados;

            RetorValidaDados = DadosValidos(PES);
            Mensagem = errMessage;

            return RetorValidaDados;
        }

        /// <summary>
        /// Uses the weights 3,2,9,8,7,6,5,4,3,2 over the first 10 digits. Example: "12345678900"
        /// sums to 231, and 231 % 11 = 0. Since that is below 2 the digit is 0, so the PIS is valid
        /// because it ends in "0".
        /// </summary>
        private bool PISValido(string PIS)
        {
            int[] Multiplicador = new int[] { 3, 2, 9, 8, 7, 6, 5, 4, 3, 2 };
            int Calculado;

            if (PIS.Trim().Length == 0) return false;

            long t;
            if (!long.TryParse(PIS, out t)) return false;

            // Parsing drops the leading zeros the setter added, and PadLeft then restores 11
            // digits, e.g. "012345678900" becomes "12345678900".
            PIS = t.ToString();

            PIS = PIS.Replace("-", "").Replace(".", "").PadLeft(11, '0');

            // Calculo
            Calculado = 0;
            for (int i = 0; i < 10;  i ++)
            {
                Calculado += int.Parse(PIS[i].ToString()) * Multiplicador[i];
            }

            Calculado = Calculado % 11;
            if (Calculado < 2)
                Calculado = 0;
            else
                Calculado = 11 - Calculado;

            // Verificar se bate com o ultimo digito do PIS
            return PIS.EndsWith(Calculado.ToString());
        }

        /// <summary>
        /// Returns true only when the badge belongs to a different PIS. An empty badge is never in
        /// use. Only the first matching row is compared, and the PIS is compared as text.
        /// </summary>
        public bool CrachaEmUso(string PIS, string Cracha)
        {
            try
            {
                errMessage = "";

                // Verificar se nao esta vazio
                if (string.IsNullOrEmpty(Cracha)) return false;

                string Query = "SELECT pesPIS, pesCracha FROM Pessoas WHERE pesCracha = " + cFormatar.Aspa(Cracha);
                DataTable RES = _Banco.LerDados(Query);

                // Verificar se existe o registro
                if (RES.Rows.Count == 0) return false;
                if (RES.Rows[0]["pesPIS"].ToString() == PIS) return false;

                return true;

            }
            catch (Exception ex)
            {
                errMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Writes the person and action to the log file named "REP" plus Numero for each enabled
        /// REP; disabled REPs are skipped.
        /// </summary>
        public void LogarPES(tbPessoas PES, string Acao, List<tbREP> ListaREP)
        {
            cPessoas objPessoas = new cPessoas(_Banco);

            foreach (tbREP REP in ListaREP)
            {
                if (REP.Habilitado)
                {
                    objPessoas.AdicionarLogBancoXML(NomeArquivo + REP.Numero, PES, Acao);
                }
            }
        }

        /// <summary>
        /// Defines the five columns PIS, Nome, Cracha, UsaBiometria and Acao; their names must
        /// match those written in AdicionarLogBancoXML.
        /// </summary>
        public cBancoXML CarregarBancoXML(string NomeArquivo)
        {
            // Rotina para criar o BancoXML
            cBancoXML.sCampos[] Campos = new cBancoXML.sCampos[5];

            Campos[0].Nome = "PIS";
            Campos[0].Tipo = typeof(string);
            Campos[1].Nome = "Nome";
            Campos[1].Tipo = typeof(string);
            Campos[2].Nome = "Cracha";
            Campos[2].Tipo = typeof(string);
            Campos[3].Nome = "UsaBiometria";
            Campos[3].Tipo = typeof(bool);
            Campos[4].Nome = "Acao";
            Campos[4].Tipo = typeof(string);

            cBancoXML objBancoXML = new cBancoXML(NomeArquivo, Campos);

            return objBancoXML;
        }

        private void AdicionarLogBancoXML(string NomeArquivo, tbPessoas PES, string Acao)
        {
            cBancoXML objBancoXML = CarregarBancoXML(NomeArquivo);

            // Reuses the row already holding this PIS, so each file keeps one row per person with
            // only the latest action.
            DataRow NovaLinha = objBancoXML.LocalizarLinha("PIS", PES.PIS);
            if (NovaLinha == null)
                NovaLinha = objBancoXML.CriarNovaLinha();

            NovaLinha["PIS"] = PES.PIS;
            NovaLinha["Nome"] = PES.Nome;
            NovaLinha["Cracha"] = PES.Cracha;
            NovaLinha["UsaBiometria"] = PES.UsaBiometria;
            NovaLinha["Acao"] = Acao;

            objBancoXML.SalvarDados();
        }
    }
}
