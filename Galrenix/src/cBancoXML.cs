using System;
using System.Data;
using System.Reflection;
using System.Collections.Generic;
using System.IO;

namespace Galrenix
{
    public class cBancoXML
    {

        #region "Estruturas"

        public struct sCampos
        {
            public string Nome { get; set; }
            public Type Tipo  { get; set; }
        }
        

        #endregion

        #region "Propriedades"


        /// <summary>
        /// Referencia o erro da ultima operação, caso tenha ocorrido algum.
        /// </summary>
        public Exception ErrorException { get; set; }



        private DataSet _dsXML;
        private string _nomeBanco;
        private string _arquivoXML;
        private string _arquivoXSD;
        private sCampos[] _campos;
        private System.Timers.Timer _relogio;
        private bool _retardarGravacao;
        private bool _gravando;
        private bool _temPendencia;

        // Serializes the timer's and the callers' access to the DataSets and their files, which
        // may be the same file for several instances.
        private static readonly object _trava = new object();


        /// <summary>
        /// Referencia o Dataset com os dados
        /// </summary>
        public DataSet dataSet
        {
            get { return _dsXML; }
        }

        #endregion

        #region "Construtor"
        /// <summary>
        /// Cria um Arquivo de Banco de dados XML na pasta do executavel
        /// </summary>
        /// <param name="NomeBanco">Nome do Arquivo de dados</param>
        /// <param name="Campos">Estutura com os campos do banco de dados</param>
        public cBancoXML(string NomeBanco, sCampos[] Campos)
        {
            string path = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string ARQ_XML = Path.Combine(path, NomeBanco + ".xml");
            string ARQ_XSD = Path.Combine(path, NomeBanco + ".xsd");

            Construtor(NomeBanco, Campos, ARQ_XML, ARQ_XSD);

        }

        
        /// <summary>
        /// Cria um Arquivo de Banco de dados XML
        /// </summary>
        /// <param name="NomeBanco">Nome do Arquivo de Dados</param>
        /// <param name="Campos">Estutura com os campos do banco de dados</param>
        /// <param name="ArquivoXML">Nome do Arquivo XML de dados</param>
        /// <param name="ArquivoXSD">Nome do Arquivo XSD de dados</param>
        public cBancoXML(string NomeBanco, sCampos[] Campos, string ArquivoXML, string ArquivoXSD)
        {
            Construtor(NomeBanco, Campos, ArquivoXML, ArquivoXSD);
        }


        private void Construtor(string NomeBanco, sCampos[] Campos, string ArquivoXML, string ArquivoXSD)
        {
            try
            {
                _nomeBanco = NomeBanco;
                _arquivoXML = ArquivoXML;
                _arquivoXSD = ArquivoXSD;
                _campos = Campos;

                //Cria um Dataset
                _dsXML = new DataSet(_nomeBanco);

                //Cria a tabela
                this.CriarDataTable();

                //Se o arquivo não existir então gerar o arquivo vazio
                if (!File.Exists(_arquivoXML))
                    if (!this.GerarXML())
                        return;

                if (!File.Exists(_arquivoXSD))
                    if (!this.GerarXSD())
                        return;

                if (!this.CarregarXML())
                    return;

                _relogio = new System.Timers.Timer();
                _relogio.Interval = 250;
                _relogio.Elapsed += new System.Timers.ElapsedEventHandler(_relogio_GravarDados);
                _relogio.Enabled = true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
            }
        }
        #endregion

        #region "Controle de Dados"

        /// <summary>
        /// Localiza a primeira linha com o campo preenchido
        /// </summary>
        /// <param name="Campo">Campo de pesquisa</param>
        public DataRow LocalizarLinha(string Campo)
        {
            try
            {
                foreach (DataRow dr in _dsXML.Tables[_nomeBanco].Rows)
                {
                    if (dr[Campo].ToString() != "")
                        return dr;
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                return null;
            }

        }

        /// <summary>
        /// Localiza pelo valor do campo
        /// </summary>
        /// <param name="Campo">Campo de pesquisa</param>
        /// <param name="Valor">Valor procurado</param>
        public DataRow LocalizarLinha(string Campo, string Valor)
        {
            try
            {
                foreach (DataRow dr in _dsXML.Tables[_nomeBanco].Rows)
                {
                    if (dr[Campo].ToString().Equals(Valor, StringComparison.InvariantCultureIgnoreCase))
                        return dr;
                }
                return null;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                return null;
            }

        }

        /// <summary>
        /// Cria uma nova linha no banco de dados
        /// </summary>
        public DataRow CriarNovaLinha()
        {
            try
            {
                lock (_trava)
                {
                    DataRow dr = _dsXML.Tables[_nomeBanco].NewRow();
                    _dsXML.Tables[_nomeBanco].Rows.Add(dr);
                    _temPendencia = true;

                    return dr;
                }
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                return null;
            }

            
        }

        /// <summary>
        /// Exclui uma linha do banco de dados
        /// </summary>
        /// <param name="dr">Linha a excluir</param>
        public bool ExcluirLinha(DataRow dr)
        {
            try
            {
                lock (_trava)
                {
                    _dsXML.Tables[_nomeBanco].Rows.Remove(dr);
                    _temPendencia = true;
                    return true;
                }
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                return false;
            }
        }


        /// <summary>
        /// Executa a gravação no disco da tabela atualizada
        /// </summary>
        public bool SalvarDados()
        {
            try
            {
                // An instance whose file could not be read has no timer and never writes over it.
                if (_relogio == null)
                    return false;

                lock (_trava)
                {
                    _retardarGravacao = true;
                    _temPendencia = true;
                    _dsXML.WriteXml(_arquivoXML);
                }

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                return false;
            }

        }
        #endregion

        #region "Codigos Privados"

        private void _relogio_GravarDados(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                if (_gravando)
                    return;

                lock (_trava)
                {
                    if (!_dsXML.HasChanges() && !_temPendencia)
                        return;

                    if (_retardarGravacao)
                    {
                        _retardarGravacao = false;
                        return;
                    }

                    _gravando = true;
                    _dsXML.AcceptChanges();
                    _temPendencia = false;
                    _dsXML.WriteXml(_arquivoXML);
                    _gravando = false;
                }
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                // The write is tried again on the next tick.
                _temPendencia = true;
                _gravando = false;
            }
        }

        /// <summary>
        /// Carrega o arquivo de banco de dados XML para a memoria.
        /// </summary>
        private bool CarregarXML()
        {
            try
            {
                //Abrindo o schema
                _dsXML.ReadXmlSchema(_arquivoXSD);

                //Abrindo o arquivo no DataSet temporário.
                _dsXML.ReadXml(_arquivoXML);

                _dsXML.AcceptChanges();
                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                return false;
            }
        }

        private bool GerarXML()
        {
            try
            {
                _dsXML.WriteXml(_arquivoXML);
                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                return false;
            }
        }

        private bool GerarXSD()
        {
            try
            {
                _dsXML.WriteXmlSchema(_arquivoXSD);
                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                return false;
            }
        }

        /// <summary>
        /// Cria a estrutura de uma tabela
        /// </summary>
        private bool CriarDataTable()
        {
            try
            {
                //Cria um datatable.
                DataTable dt = new DataTable(_nomeBanco);

                foreach (sCampos vCampo in _campos)
                {
                    dt.Columns.Add(vCampo.Nome, vCampo.Tipo);
                }


                _dsXML.Tables.Add(dt);
                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                return false;
            }
        }

        

        #endregion
    }
}
