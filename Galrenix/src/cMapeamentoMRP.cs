/*
 * Keeps, per device serial number, a table of NSR ranges with each range tied to one date, and
 * checks every stored row against a hash of its own fields. Buscar must run first: it records the
 * serial that Salvar later uses and loads the rows whose codes match into ListaMAP. UltimoNSR,
 * NSRInicial and NSRFinal answer questions from that in-memory list only. Salvar walks a table of
 * NSR and date rows, groups consecutive rows of the same date into runs, and either extends a
 * stored range that ends just before the run or inserts a new one. Incluir and Alterar keep
 * ListaMAP in step with the table after each write.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Galrenix
{
    #region Classe de Dados 
    /// <summary>
    /// One stored range: the NSR values mapNSRInicial..mapNSRFinal on one device belong to the
    /// date mapData.
    /// </summary>
    public class tbMapeamentoMRP
    {
        public string repNumeroSerie { get; set; }
        public string mapData { get; set; }
        public int mapNSRInicial { get; set; }
        public int mapNSRFinal { get; set; }
        /// <summary>
        /// Check value built by GerarCodigo from the other four fields; Buscar compares against it
        /// when rows are loaded.
        /// </summary>
        public string mapCodigo { get; set; }

        public tbMapeamentoMRP()
        {
        }

        public tbMapeamentoMRP(string NumeroSerie, string Data, int NSRInicial, int NSRFinal, string Codigo)
        {
            repNumeroSerie = NumeroSerie;
            mapData = Data;
            mapNSRInicial = NSRInicial;
            mapNSRFinal = NSRFinal;
            mapCodigo = Codigo;
        }
    }
    #endregion

    public class cMapeamentoMRP
    {
        private cBD _Banco;
        /// <summary>
        /// Ranges of the device last loaded by Buscar, sorted by start after loading.
        /// </summary>
        public List<tbMapeamentoMRP> ListaMAP { get; set; }
        /// <summary>
        /// Set to empty when a query starts and to the exception message when a method returns
        /// false or 0.
        /// </summary>
        public string errMessage;
        /// <summary>
        /// Serial set by Buscar and used by Salvar for every range it writes.
        /// </summary>
        private string _NumeroSerie;

        public cMapeamentoMRP(cBD Banco)
        {
            _Banco = Banco;
            ListaMAP = new List<tbMapeamentoMRP>();
        }

        #region Métodos para banco de dados.
        /// <summary>
        /// Loads every range of one device, replacing ListaMAP, and returns false with errMessage
        /// set on failure.
        /// </summary>
        public bool Buscar(string NumeroSerie)
        {
            try
            {
                errMessage = "";

                _NumeroSerie = NumeroSerie;

                String CmdSql = "SELECT * FROM MapeamentoMRP WHERE repNumeroSerie = @repNumeroSerie";

                _Banco.AdicionarParametro("@repNumeroSerie", NumeroSerie);

                DataTable Tabela = _Banco.LerDados(CmdSql);
                
                ListaMAP = new List<tbMapeamentoMRP>();

                foreach (DataRow Dr in Tabela.Rows)
                {
                    tbMapeamentoMRP MAP = new tbMapeamentoMRP();

                    MAP.mapData = cFormatar.VerificarCampoSTR(Dr["mapData"]);
                    MAP.mapNSRInicial = cFormatar.VerificarCampoINT(Dr["mapNSRInicial"]);
                    MAP.mapNSRFinal = cFormatar.VerificarCampoINT(Dr["mapNSRFinal"]);
                    MAP.repNumeroSerie = cFormatar.VerificarCampoSTR(Dr["repNumeroSerie"]);
                    MAP.mapCodigo = cFormatar.VerificarCampoSTR(Dr["mapCodigo"]);

                    // A row whose stored code differs from the hash of its own fields is deleted
                    // and left out of the list. If that delete fails, the method returns false at
                    // once with the list only partly built.
                    if (MAP.mapCodigo != GerarCodigo(MAP))
                    {
                        if (Excluir(MAP) == false)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        ListaMAP.Add(MAP);
                    }
                }

                // Ordering by start lets callers walk the ranges in NSR order.
                ListaMAP.Sort((p1, p2) => p1.mapNSRInicial.CompareTo(p2.mapNSRInicial));

                return true;

            }
            catch (Exception ex)
            {
                errMessage = ex.Message;
                return false;
            }
        }
        
        /// <summary>
        /// Returns the highest end NSR among loaded ranges, or 0 when none are loaded. The sort
        /// reorders ListaMAP in place by end, so afterwards it is no longer ordered by start as
        /// Buscar left it.
        /// </summary>
        public int UltimoNSR()
        {
            try
            {
                errMessage = "";

                if (ListaMAP.Count.Equals(0))
                {
                    return 0;
                }
  
                ListaMAP.Sort((p1, p2) => p1.mapNSRFinal.CompareTo(p2.mapNSRFinal));

                return ListaMAP[ListaMAP.Count - 1].mapNSRFinal;
                
            }
            catch (Exception ex)
            {
                errMessage = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Returns the lowest start NSR among ranges whose date lies in DataInicial..DataFinal,
        /// both ends inclusive and compared as integers. Returns 0 when nothing matches, or when
        /// any date fails to parse, in which case the message is left in errMessage.
        /// </summary>
        public int NSRInicial(string DataInicial, string DataFinal)
        {
            try
            {
                errMessage = ""; 

                List<tbMapeamentoMRP> Lista = ListaMAP.FindAll(tmp => ( (int.Parse(tmp.mapData) >= int.Parse(DataInicial) )&& ( int.Parse(tmp.mapData) <= int.Parse(DataFinal) ) )  ); 

                if (Lista.Count.Equals(0))
                {
                    return 0; 
                }

                Lista.Sort((p1, p2) => p1.mapNSRInicial.CompareTo(p2.mapNSRInicial));

                return Lista[0].mapNSRInicial;
            }

            catch (Exception ex)
            {
                errMessage = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Mirror of NSRInicial: the highest end NSR among ranges dated within the inclusive
        /// window, or 0.
        /// </summary>
        public int NSRFinal(string DataInicial, string DataFinal)
        {
            try
            {
                errMessage = ""; 

                List<tbMapeamentoMRP> Lista = ListaMAP.FindAll(tmp => ((int.Parse(tmp.mapData) >= int.Parse(DataInicial)) && (int.Parse(tmp.mapData) <= int.Parse(DataFinal)))); 

                if (Lista.Count.Equals(0))
                {
                    return 0; 
                }

                Lista.Sort((p1, p2) => p1.mapNSRFinal.CompareTo(p2.mapNSRFinal));

                return Lista[Lista.Count - 1].mapNSRFinal; 
            }

            catch (Exception ex)
            {
                errMessage = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Groups rows into runs of one date and writes each run once the date changes. Example:
        /// rows NSR 10 date A, 11 A, 12 B, with a stored B range 5..11. Row 10 opens a new A run at
        /// 10. Row 11 continues it. Row 12 closes A as 10..11 (insert) and finds B ending at 11, so
        /// it reopens that range from 5. The final step writes B 5..12 through Alterar.
        /// </summary>
        public bool Salvar(DataTable Tabela)
        {
            try
            {
                string DataAnterior = "";
                bool InserirNovo = false;
                int NSRInicial = 0;
                int NSR = 0; 

                foreach (DataRow Dr in Tabela.Rows)
                {
                    NSR = cFormatar.VerificarCampoINT(Dr["NSR"]);

                    string DataAtual = cFormatar.VerificarCampoSTR(Dr["DATA"]);

                    // A blank date takes the previous row's date, so the row continues the current
                    // run. On the first row that previous date is empty too, so the row opens
                    // nothing.
                    if (string.IsNullOrEmpty(DataAtual))
                    {
                        DataAtual = DataAnterior;
                    }
                    
                    if (DataAnterior != DataAtual)
                    {
                        // NSRInicial 0 means no run is open yet; otherwise the open run ends at
                        // the NSR just before this row.
                        if (NSRInicial != 0)
                        {
                            if (InserirNSR(_NumeroSerie, DataAnterior, NSRInicial, NSR - 1, InserirNovo) == false)
                            {
                                return false;
                            }
                        }

                        // Looks for a stored range of the new date that ends right before this
                        // NSR, so the run can extend that range instead of being stored again.
                        List<tbMapeamentoMRP> Lista = ListaMAP.FindAll(tmp => tmp.mapData == DataAtual);
                        
                        Lista.Sort((p1, p2) => p1.mapNSRInicial.CompareTo(p2.mapNSRInicial));

                        if (Lista.Count.Equals(0))
                        {
                            InserirNovo = true;
                            NSRInicial = NSR;
                        }
                        else
                        {
                            NSRInicial = 0; 

                            foreach (tbMapeamentoMRP MAP in Lista)
                            {
                                if (MAP.mapNSRFinal.Equals(NSR - 1))
                                {
                                    InserirNovo = false;
                                    NSRInicial = MAP.mapNSRInicial;
                                    break;
                                }
                            }

                            // No stored range ends right before this NSR, so a fresh range starts
                            // here.
                            if (NSRInicial.Equals(0))
                            {
                                InserirNovo = true;
                                NSRInicial = NSR;
                            }
                        }
                    }
                    DataAnterior = DataAtual;
                }

                // Closes the last open run at the final row's NSR.
                if (NSRInicial != 0)
                {
                    if (InserirNSR(_NumeroSerie, DataAnterior, NSRInicial, NSR, InserirNovo) == false)
                    {
                        return false;
                    }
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
        /// Builds the range with a fresh code and sends it to Incluir for a new row or Alterar to
        /// extend an existing one. Both of these also update ListaMAP.
        /// </summary>
        private bool InserirNSR(string NumeroSerie, string Data, int NSRInicial, int NSRFinal, bool InserirNovo)
        {
            try
            {
                tbMapeamentoMRP MAP = new tbMapeamentoMRP();

                MAP.repNumeroSerie = NumeroSerie;
                MAP.mapData = Data;
                MAP.mapNSRInicial = NSRInicial;
                MAP.mapNSRFinal = NSRFinal;
                MAP.mapCodigo = GerarCodigo(MAP); 

                if (InserirNovo)
                {
                    return Incluir(MAP);
                }
                else
                {
                    return Alterar(MAP);
                }
            }

            catch (Exception ex)
            {
                errMessage = ex.Message;
                return false; 
            }
        }

        /// <summary>
        /// The code is a 32-bit FNV-1a hash of start+serial+date+end, the same in every process
        /// and runtime; a row whose code does not match is deleted by Buscar.
        /// </summary>
        private string GerarCodigo(tbMapeamentoMRP MAP)
        {
            // The four fields are joined with no separator in this exact order. Changing the order
            // or the number formatting changes every code, and Buscar would then delete every
            // stored row.
            StringBuilder Texto = new StringBuilder();

            Texto.Append(MAP.mapNSRInicial);
            Texto.Append(MAP.repNumeroSerie);
            Texto.Append(MAP.mapData);
            Texto.Append(MAP.mapNSRFinal); 

            string texto = Texto.ToString(); 

            int Hash = unchecked((int)2166136261);
            // Each UTF-16 char is mixed in whole rather than byte by byte; unchecked lets the
            // multiply wrap in 32 bits.
            foreach (char C in texto)
                Hash = unchecked((Hash ^ C) * 16777619);

            // The signed decimal text, with a minus sign when the hash is negative, is what
            // Incluir and Alterar write into the SQL as a bare literal.
            return Hash.ToString(); 
        }
        #endregion

        #region  Manipulação de banco de dados.
        /// <summary>
        /// Serial and date go through queued parameters in placeholder order, while the numbers and
        /// code are written into the text. On success the range is also appended to ListaMAP.
        /// </summary>
        private bool Incluir(tbMapeamentoMRP MAP)
        {
            try
            {
                String CmdSQL = "INSERT INTO MapeamentoMRP ( repNumeroSerie, mapData, mapNSRInicial, mapNSRFinal, mapCodigo) " +
                    "VALUES (@repNumeroSerie, @mapData," + MAP.mapNSRInicial + "," + MAP.mapNSRFinal + "," + MAP.mapCodigo + ")";

                _Banco.AdicionarParametro("@repNumeroSerie", MAP.repNumeroSerie);
                _Banco.AdicionarParametro("@mapData", MAP.mapData);

                _Banco.ExecutarCommand(CmdSQL);

                ListaMAP.Add(MAP); 
                return true;
            }

            catch (Exception Ex)
            {
                errMessage = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Finds the row by serial, date and start, then sets a new end and code. It also replaces
        /// the matching in-memory entry so ListaMAP mirrors the table.
        /// </summary>
        private bool Alterar(tbMapeamentoMRP MAP)
        {
            try
            {
                String CmdSQL = "UPDATE MapeamentoMRP SET mapNSRFinal =" + MAP.mapNSRFinal + ",mapCodigo =" + MAP.mapCodigo + 
                                " WHERE repNumeroSerie = @repNumeroSerie AND mapData = @mapData" +
                                 " AND mapNSRInicial = " + MAP.mapNSRInicial; 

                _Banco.AdicionarParametro("@repNumeroSerie", MAP.repNumeroSerie);
                _Banco.AdicionarParametro("@mapData", MAP.mapData);

                _Banco.ExecutarCommand(CmdSQL);

                ListaMAP.RemoveAll(tmp => tmp.mapData == MAP.mapData && tmp.repNumeroSerie == MAP.repNumeroSerie && tmp.mapNSRInicial == MAP.mapNSRInicial);
                
                ListaMAP.Add(MAP); 

                return true;
            }

            catch (Exception Ex)
            {
                errMessage = Ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Deletes by serial, date, start and end. ListaMAP is not touched because Buscar never
        /// adds a row it deletes.
        /// </summary>
        private bool Excluir(tbMapeamentoMRP MAP)
        {
            try
            {
                string CmdSQL = "DELETE FROM MapeamentoMRP WHERE repNumeroSerie = @repNumeroSerie AND mapData = @mapData" +
                    " AND mapNSRInicial = " + MAP.mapNSRInicial + " AND mapNSRFinal = " + MAP.mapNSRFinal;

                _Banco.AdicionarParametro("@repNumeroSerie", MAP.repNumeroSerie);
                _Banco.AdicionarParametro("@mapData", MAP.mapData);

                _Banco.ExecutarCommand(CmdSQL);
                
                return true;
            }

            catch (Exception Ex)
            {
                errMessage = Ex.Message;
                return false;
            }
        }
        #endregion
    }
}
