/*
 * Manages the table of devices through an in-memory ListaREP whose entries carry a status flag.
 * Buscar reloads every row marked BANCO. The caller edits entries and marks them NOVO, ALTERADO or
 * EXCLUIDO, and Salvar writes each marked entry with IncluirREP, AlterarREP or ExcluirREP.
 * DadosValidos checks an entry's fields before it is saved. All SQL goes through the shared cBD,
 * with text fields passed as queued parameters and numbers written into the SQL text.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Galrenix
{
    public class cREP
    {
        private cBD _Banco;
        public List<tbREP> ListaREP { get; set; }
        public string errMessage;
        public bool EnviarAlteracoes;

        public cREP(cBD Banco)
        {
            _Banco = Banco;
            ListaREP = new List<tbREP>();
        }

        /// <summary>
        /// Fills a new entry with defaults; Descricao is built from Numero, so set Numero first.
        /// Example: Numero 3 gives "REP 3".
        /// </summary>
        public void ValorPadraoREP(tbREP REP)
        {
            REP.Descricao = "REP " + REP.Numero;
            REP.Habilitado = true;
            REP.IP = "192.168.0.1";
            REP.Porta = 19001;
            REP.Mascara = "255.255.255.0";
            REP.Roteador = "192.168.0.1";
            REP.Senha = "";
            REP.ConfirmarSenha = 0;
            REP.InicioHrVerao = "20100101";
            REP.FimHrVerao = "20100102";
            REP.Status = cStatus.NULL;
        }

        public bool Buscar()
        {
            try
            {
                errMessage = "";

                String CmdSql = "SELECT * FROM REP ORDER BY repNumero";

                DataTable Tabela = _Banco.LerDados(CmdSql);

                // The list is replaced even when the table is empty, so an empty result clears
                // earlier entries.
                ListaREP = new List<tbREP>();

                if (Tabela.Rows.Count == 0)
                {
                    return true;
                }
                else
                {
                    foreach (DataRow Dr in Tabela.Rows)
                    {
                        tbREP REP = new tbREP();

                        REP.Numero = cFormatar.VerificarCampoINT(Dr["repNumero"]);
                        REP.Descricao = cFormatar.VerificarCampoSTR(Dr["repDescricao"]);
                        // Only a stored 1 counts as enabled; any other value reads as disabled.
                        REP.Habilitado = (cFormatar.VerificarCampoINT(Dr["repHabilitado"]) == 1 ? true : false);
                        REP.IP = cFormatar.VerificarCampoSTR(Dr["repIP"]);
                        REP.Porta = cFormatar.VerificarCampoINT(Dr["repPorta"]);
                        REP.Mascara = cFormatar.VerificarCampoSTR(Dr["repMascara"]);
                        REP.Roteador = cFormatar.VerificarCampoSTR(Dr["repRoteador"]);
                        REP.Senha = cFormatar.VerificarCampoSTR(Dr["repSenha"]);
                        REP.ConfirmarSenha = cFormatar.VerificarCampoINT(Dr["repSenha"]);
                        REP.InicioHrVerao = cFormatar.VerificarCampoSTR(Dr["repInicioHrVerao"]);
                        REP.FimHrVerao = cFormatar.VerificarCampoSTR(Dr["repFimHrVerao"]);
                        // Marks the entry as matching the table, so Salvar skips it until the
                        // caller changes its status.
                        REP.Status = cStatus.BANCO; 

                        ListaREP.Add(REP);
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
        /// Writes entries in list order with no transaction of its own. The first failure returns
        /// false, and rows already written stay in the table.
        /// </summary>
        public bool Salvar()
        {
            try
            {
                foreach (tbREP REP in ListaREP)
                {
                    // Any status besides NOVO, ALTERADO and EXCLUIDO, such as NULL or BANCO, is
                    // left untouched.
                    switch (REP.Status)
                    {
                        case cStatus.NOVO:
                            {
                                if (IncluirREP(REP).Equals(false))
                                {
                                    return false;
                                }

                                break;
                            }

                        case cStatus.ALTERADO:
                            {
                                if (AlterarREP(REP).Equals(false))
                                {
                                    return false;
                                }

                                break;
                            }

                        case cStatus.EXCLUIDO:
                            {
                                if (ExcluirREP(REP).Equals(false))
                                {
                                    return false;
                                }

                                break;
                            }
                    }
                }

                return true; 
            }
            catch (Exception)
            {                
                return false;
            }
        }

        /// <summary>
        /// Returns false both when the number is absent and when the query fails; check errMessage
        /// to tell the two apart.
        /// </summary>
        public bool Existe(tbREP REP)
        {
            try
            {
                errMessage = "";

                String CmdSQL = "SELECT repNumero FROM REP WHERE repNumero = " + REP.Numero;

                DataTable Tabela = _Banco.LerDados(CmdSQL);

                if (Tabela.Rows.Count == 0)
                {
                    return false;
                }
                else
                {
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
        /// Goes through ExecutarQuery, which takes no queued parameters, so the number is written
        /// directly into the SQL.
        /// </summary>
        public bool ExcluirREP(tbREP REP)
        {
            try
            {
                string CmdSQL = "DELETE FROM REP WHERE repNumero = " + REP.Numero;

                _Banco.ExecutarQuery(CmdSQL);
                
                return true;
            }

            catch (Exception Ex)
            {
                errMessage = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Numero, Habilitado (as 1 or 0) and Porta are written into the SQL text; the seven text
        /// fields follow as parameters.
        /// </summary>
        public bool IncluirREP(tbREP REP)
        {
            try
            {
               
                String CmdSQL = "INSERT INTO REP ( repNumero, repDescricao, repHabilitado, repIP, repPorta, repMascara, repRoteador, " +
                    "repSenha,  repInicioHrVerao, repFimHrVerao) " +

                    "VALUES (" + REP.Numero + ", @repDescricao, " + ((REP.Habilitado == true) ? 1 : 0) + ", " +
                     "@repIP, " + REP.Porta + ", @repMascara, @repRoteador, " +
                    "@repSenha, @repInicioHrVerao, @repFimHrVerao)";

                // These seven calls follow the order of their placeholders in the SQL, because
                // OleDb binds by position; reordering either side pairs values with the wrong
                // columns.
                _Banco.AdicionarParametro("@repDescricao", REP.Descricao);
                _Banco.AdicionarParametro("@repIP", REP.IP);
                _Banco.AdicionarParametro("@repMascara", REP.Mascara);
                _Banco.AdicionarParametro("@repRoteador", REP.Roteador);
                _Banco.AdicionarParametro("@repSenha", REP.Senha);
                _Banco.AdicionarParametro("@repInicioHrVerao", REP.InicioHrVerao);
                _Banco.AdicionarParametro("@repFimHrVerao", REP.FimHrVerao);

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
        /// Rewrites every column except repNumero, which selects the row; parameters are queued in
        /// the same order as their placeholders in the SET list.
        /// </summary>
        public bool AlterarREP(tbREP REP)
        {
            try
            {
               
                String CmdSQL = "UPDATE REP SET repDescricao = @repDescricao, repHabilitado = " + ((REP.Habilitado == true) ? 1 : 0) +
                    ", repIP = @repIP, repPorta = " + REP.Porta + ", repMascara = @repMascara" +
                    ", repRoteador = @repRoteador, repSenha = @repSenha" +
                    ", repInicioHrVerao = @repInicioHrVerao, repFimHrVerao = @repFimHrVerao" + 
                    " WHERE repNumero = " + REP.Numero;

                _Banco.AdicionarParametro("@repDescricao", REP.Descricao);
                _Banco.AdicionarParametro("@repIP", REP.IP);
                _Banco.AdicionarParametro("@repMascara", REP.Mascara);
                _Banco.AdicionarParametro("@repRoteador", REP.Roteador);
                _Banco.AdicionarParametro("@repSenha", REP.Senha);
                _Banco.AdicionarParametro("@repInicioHrVerao", REP.InicioHrVerao);
                _Banco.AdicionarParametro("@repFimHrVerao", REP.FimHrVerao);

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
        /// Checks fields in a fixed order and stops at the first failure, leaving its message in
        /// errMessage. Exceptions, such as int.Parse on a non-numeric date, are not caught here.
        /// </summary>
        public bool DadosValidos(tbREP REP)
        {
            if (REP.Descricao.Equals(""))
            {
                errMessage = "Informe a descrição!";
                return false;
            }

            if (REP.IP.Equals(""))
            {
                errMessage = "Informe o número IP!";
                return false;
            }

            int iValor;
            string str = REP.Porta.ToString();

            if (int.TryParse(str, out iValor) == false)
            {
                errMessage = "Informe um valor númerico para Porta!";
                return false;
            }

            if (REP.Mascara.Equals(""))
            {
                errMessage = "Informe a Máscara!";
                return false;
            }

            if (REP.Senha.Equals(""))
            {
                errMessage = "Informe a senha!";
                return false;
            }

            // Daylight-saving dates are yyyymmdd strings compared as integers, so 20240218 >
            // 20231015 holds just as the calendar order does.
            if (int.Parse(REP.InicioHrVerao) < 20100101)
            {
                errMessage = "O início do horário de verão não pode ser anterior a 01/01/2010!";
                return false;
            }

            if (int.Parse(REP.InicioHrVerao) > 20991231)
            {
                errMessage = "O início do horário de verão não pode ser posterior a 31/12/2099!";
                return false;
            }

            if (int.Parse(REP.FimHrVerao) < 20100101)
            {
                errMessage = "O final do horário de verão não pode ser anterior a 01/01/2010!";
                return false;
            }

            if (int.Parse(REP.FimHrVerao) > 20991231)
            {
                errMessage = "O final do horário de verão não pode ser posterior a 31/12/2099!";
                return false;
            }

            // The end must be strictly later: start 20231015 with end 20231015 fails, and end
            // 20240218 passes.
            if (int.Parse(REP.FimHrVerao) <= int.Parse(REP.InicioHrVerao))
            {
                errMessage = "O final do horário de verão não pode ser anterior ou igual ao início do horário de verão!";
                return false;
            } 

            return true;
        }

        /// <summary>
        /// Same checks, with the message also returned through Mensagem for callers that do not
        /// read errMessage.
        /// </summary>
        public bool DadosValidos(tbREP REP, ref string Mensagem)
        {
            bool Resultado = DadosValidos(REP);

            Mensagem = errMessage;

            return Resultado; 
        }
    }
}
