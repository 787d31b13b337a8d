/*
 * Reads, counts, deletes and inserts biometric template rows keyed by PIS through the shared cBD,
 * loading read results into ListaTPT. Buscar overloads pass their SQL to BuscarTPT, which adds the
 * ordering and builds the list. LogarBIO also records a person's PIS in one XML store per enabled
 * device, named from NomeArquivo and the device number, adding it only when it is not already
 * present.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Galrenix
{
    #region Classes dos Templates

    #region Classe de Dados dos Templates.
    public class tbTemplates
    {
        public string PIS { get; set; }
        public int Indice { get; set; }
        public byte[] Template { get; set; }
        public byte[] Imagem { get; set; }
        public int TipoBio { get; set; }
    }
    #endregion

    #region Classe de Dados dos Templates. (Uso em formulários)
    public class tbBiometrias
    {
        public int Acao { get; set; }
        public string PIS { get; set; }
        public byte[] Template { get; set; }
    }
    #endregion

    #region Classe cTemplates
    public class cTemplates
    {        
        public List<tbTemplates> ListaTPT { get; set; }
        public string errMessage;

        /// <summary>
        /// Prefix of each device's XML store name; device 3 uses "BIO3".
        /// </summary>
        public const string NomeArquivo = "BIO"; 
        
        private cBD _Banco;

        public cTemplates(cBD Banco)
        {
            _Banco = Banco;
            ListaTPT = new List<tbTemplates>();
        }

        public bool Buscar()
        {
            return BuscarTPT("SELECT * FROM Templates");
        }

        /// <summary>
        /// The parameter is queued before BuscarTPT runs, so LerDados picks it up along with the
        /// ordering clause appended there.
        /// </summary>
        public bool Buscar(string PIS)
        {
            _Banco.AdicionarParametro("@PIS", PIS);
            return BuscarTPT("SELECT * FROM Templates WHERE pesPIS = @PIS");
        }

        private bool BuscarTPT(string CmdSQL)
        {
            try
            {
                errMessage = "";

                // Ordering by PIS and then by index keeps each person's templates together and in
                // sequence.
                CmdSQL += " ORDER BY pesPIS, tptIndice";

                DataTable Tabela = _Banco.LerDados(CmdSQL);

                // Replaced on every call, even when no rows come back.
                ListaTPT = new List<tbTemplates>();

                if (Tabela.Rows.Count == 0)
                {
                    return true;
                }
                else
                {
                    foreach (DataRow Dr in Tabela.Rows)
                    {
                        tbTemplates TPT = new tbTemplates();

                        TPT.PIS = cFormatar.VerificarCampoSTR(Dr["pesPIS"]);
                        TPT.Indice = cFormatar.VerificarCampoINT(Dr["tptIndice"]);
                        TPT.Template = cFormatar.VerificarCampoBYTEARRAY(Dr["tptTemplate"]);
                        TPT.Imagem = cFormatar.VerificarCampoBYTEARRAY(Dr["tptImagem"]);
                        TPT.TipoBio = cFormatar.VerificarCampoINT(Dr["tptTipoBio"]);

                        ListaTPT.Add(TPT);
                    }
                    return true;
                }
            }
            catch (Exception Ex)
            {
                errMessage = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// A count query always yields one row, so Rows[0][0] holds the total. The method also
        /// returns 0 on error, with the message in errMessage.
        /// </summary>
        public int QtdeTemplates(string PIS)
        {
            try
            {
                errMessage = "";

                string CmdSQL = "SELECT count(*) FROM Templates WHERE pesPIS = @PIS";

                _Banco.AdicionarParametro("@PIS", PIS);

                DataTable Tabela = _Banco.LerDados(CmdSQL);

                return cFormatar.VerificarCampoINT(Tabela.Rows[0][0]); 
            }
            catch (Exception Ex)
            {
                errMessage = Ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Removes every template of this PIS in a single statement.
        /// </summary>
        public bool ExcluirTPT(String PIS)
        {
            try
            {
                String CmdSQL = "DELETE FROM Templates WHERE pesPIS = @PIS";

                _Banco.AdicionarParametro("@PIS", PIS);

                _Banco.ExecutarCommand(CmdSQL);

                return true;
            }
            catch (Exception Ex)
            {
                errMessage = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The five parameters are queued in placeholder order, and the byte arrays are bound as
        /// they stand.
        /// </summary>
        public bool IncluirTPT(tbTemplates TPT)
        {
            try
            {
                string CmdSQL = "INSERT INTO Templates (pesPIS, tptIndice, tptTemplate, tptImagem, tptTipoBio) VALUES (@PIS, @tptIndice, @tptTemplate, @tptImagem, @tptTipoBio)";

                _Banco.AdicionarParametro("@PIS", TPT.PIS);
                _Banco.AdicionarParametro("@tptIndice", TPT.Indice);
                _Banco.AdicionarParametro("@tptTemplate", TPT.Template);
                _Banco.AdicionarParametro("@tptImagem", TPT.Imagem);
                _Banco.AdicionarParametro("@tptTipoBio", TPT.TipoBio);

                _Banco.ExecutarCommand(CmdSQL);

                return true;
            }
            catch (Exception Ex)
            {
                errMessage = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Adds the person's PIS to the store of each enabled device; disabled devices are skipped.
        /// </summary>
        public void LogarBIO(tbPessoas PES, List<tbREP> ListaREP)
        {
            cTemplates TPT = new cTemplates(_Banco); 
            foreach (tbREP REP in ListaREP)
            {
                if (REP.Habilitado)
                {
                    TPT.AdicionarLogBancoXML(NomeArquivo + REP.Numero, PES);
                }
            }
        }

        public cBancoXML CarregarBancoXML(string NomeArquivo)
        {
            // The store holds a single string column named PIS.
            cBancoXML.sCampos[] Campos = new cBancoXML.sCampos[1];
            Campos[0].Nome = "PIS";
            Campos[0].Tipo = typeof(string);
            cBancoXML BancoXML = new cBancoXML(NomeArquivo, Campos);
            return BancoXML;
        }

        private void AdicionarLogBancoXML(string NomeArquivo, tbPessoas PES)
        {
            cBancoXML BancoXML = CarregarBancoXML(NomeArquivo);

            DataRow DR = BancoXML.LocalizarLinha("PIS", PES.PIS);

            // A PIS already present is left alone, so repeated calls add no duplicates, and the
            // file is saved only when a row is added.
            if (DR == null)
            {
                DR = BancoXML.CriarNovaLinha();
                DR["PIS"] = PES.PIS;
                BancoXML.SalvarDados();
            }
        }
    }
    #endregion

    #endregion
}
