using System;
using System.Runtime.InteropServices;
using System.Data;
using System.Text;
using System.Net;

namespace RepGalrenix
{
    /// <summary>
    /// This class is exposed to COM with a dual interface, and the public methods carry fixed
    /// DispIds. Late-bound clients call by those numbers, so keep each method's DispId and
    /// signature stable when adding or reordering members.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("8B0EBD60-7499-482d-B1CC-07AFBCEF4231")]
    [ProgId("RepGalrenix.REP")]
    public class REP : IDisposable
    {
        #region PROPRIEDADES

        private sockUDP _sock;

        private cLogDiario _log;

        /// <summary>
        /// This holds the most recent failure. It is not cleared on success, so read it only after
        /// a call returns false.
        /// </summary>
        public Exception ErrorException { get; set; }

        private cFuncoes _funcoes = new cFuncoes();

        #endregion

        #region CONSTRUTORES

        public REP()
        {
            // Every instance logs to the same file name. Failures are logged as well as stored in
            // ErrorException.
            _log = new cLogDiario("RepGalrenix.txt");

            // The socket is created once per instance and reused for every exchange, including
            // each step of the record loops.
            _sock = new sockUDP(_log);
        }

        #endregion

        #region MÉTODOS PÚBLICOS - REGISTRO/DM (DECLARAÇÃO MENSAL DE MARCAÇÕES)

        /// <summary>
        /// Cadastra o empregador que será exibido na DM (Declaração Mensal de Marcações) e no AFD (Arquivo Fonte de Dados).
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="TipoDoc">Tipo de Documento do empregador (CPF=2 ou CNPJ=1)</param>
        /// <param name="Documento">Número do documento (CPF ou CNPJ)</param>
        /// <param name="CEI">Número de CEI do empregador (Caso o empregador não possua este documento, preencher com 0)</param>
        /// <param name="RazaoSocial">Nome do empregador que será exibido na DM e AFD</param>
        /// <param name="Local">Endereço/localização do empregador que será exibido na DM e AFD</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        [DispId(1)]
        [ComVisible(true)]
        public bool CadastrarEmpregador(string IP, int Porta, int Senha, eTipoDocumento TipoDoc, string Documento, string CEI, string RazaoSocial, string Local)
        {
            try
            {
                // The document must parse as a long after TirarCaracteresEstranhos. An empty or
                // non-numeric value throws, and the catch returns false.
                long _Documento = long.Parse(_funcoes.TirarCaracteresEstranhos(Documento));

                long _CEI = 0;
                // TryParse sets the CEI to 0 when it fails, so an empty or invalid CEI is sent as
                // 0 instead of causing an error.
                long.TryParse(_funcoes.TirarCaracteresEstranhos(CEI), out _CEI);

                IPv4Valido(IP, ref IP);

                // Packet layout: command at 0, document type at 1, document at 2-8, CEI at 9-14,
                // name at 15-164 (150 bytes), location at 165-264 (100 bytes). 165+100 = 265.
                byte[] _DadosSinc = new byte[265];

                _DadosSinc[0] = 51; // ESCRITA - Empregador
                _DadosSinc[1] = (byte)TipoDoc;

                byte[] Buff = new byte[1];

                // The document is packed into 14 BCD digits, two per byte, so only the first 7
                // bytes are copied. The CEI below uses 12 digits in 6 bytes.
                _funcoes.ConverterInt64ParaBCD(_Documento, ref Buff, 14);

                Array.Copy(Buff, 0, _DadosSinc, 2, 7);

                Buff = new byte[1];
                _funcoes.ConverterInt64ParaBCD(_CEI, ref Buff, 12);

                Array.Copy(Buff, 0, _DadosSinc, 9, 6);

                _funcoes.CopiarStringParaByteArray(RazaoSocial, 150, _DadosSinc, 15);

                _funcoes.CopiarStringParaByteArray(Local, 100, _DadosSinc, 165);

                string _Valor = "";

                return EnviarDadosSYNC(IP, Porta, Senha, _DadosSinc, ref _Valor, eSentidoDados.Enviando);

            }
            catch (Exception ex)
            {
                _log.Adicionar(ex.Message);

                ErrorException = ex;
                return false;
            }
        }

        /// <summary>
        /// Cadastra empregado que será exibido na DM (Declaração Mensal de Marcações).
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="PIS">Número do PIS do empregado</param>
        /// <param name="Nome">Nome do empregado que será exibido na DM e AFD</param>
        /// <param name="Cracha">Número do crachá/Badge do empregado que será exibido na DM e AFD</param>
        /// <param name="PossuiBiometria">Informa se o empregado possui biometria cadastrada (True/False)</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        [DispId(2)]
        [ComVisible(true)]
        public bool CadastrarEmpregado(string IP, int Porta, int Senha, string PIS, string Nome, string Cracha, bool PossuiBiometria)
        {
            try
            {
                // The PIS must parse as a long. An empty or non-numeric value throws and the
                // method returns false.
                long _PIS = long.Parse(_funcoes.TirarCaracteresEstranhos(PIS));

                IPv4Valido(IP, ref IP);

                // Packet layout: command at 0, PIS at 1-6 (12 BCD digits), name at 7-58 (52
                // bytes), badge at 59-78 (20 bytes), biometrics flag at 79.
                byte[] _DadosSinc = new byte[80];

                _DadosSinc[0] = 52; // ESCRITA - EMPREGADOS

                byte[] Buff = new byte[1];

                _funcoes.ConverterInt64ParaBCD(_PIS, ref Buff, 12);

                Array.Copy(Buff, 0, _DadosSinc, 1, 6);

                _funcoes.CopiarStringParaByteArray(Nome, 52, _DadosSinc, 7);

                _funcoes.CopiarStringParaByteArray(Cracha, 20, _DadosSinc, 59);

                _DadosSinc[79] = (PossuiBiometria == true ? (byte)1 : (byte)0);

                string _Valor = "";

                return EnviarDadosSYNC(IP, Porta, Senha, _DadosSinc, ref _Valor, eSentidoDados.Enviando);
            }
            catch (Exception ex)
            {
                _log.Adicionar(ex.Message);

                ErrorException = ex;
                return false;
            }
        }

        /// <summary>
        /// Exclui o empregado que será exibido na DM (Declaração Mensal de Marcações).
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="PIS">Número do PIS do empregado</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        [DispId(3)]
        [ComVisible(true)]
        public bool ExcluirEmpregado(string IP, int Porta, int Senha, string PIS)
        {
            try
            {
                long _PIS = long.Parse(_funcoes.TirarCaracteresEstranhos(PIS));

                IPv4Valido(IP, ref IP);

                // Deleting needs only the command byte and the 6 BCD bytes of the PIS.
                byte[] _DadosSinc = new byte[7];

                _DadosSinc[0] = 53; // EXCLUIR - EMPREGADOS

                byte[] Buff = new byte[1];

                _funcoes.ConverterInt64ParaBCD(_PIS, ref Buff, 12);

                Array.Copy(Buff, 0, _DadosSinc, 1, 6);

                string _Valor = "";

                return EnviarDadosSYNC(IP, Porta, Senha, _DadosSinc, ref _Valor, eSentidoDados.Enviando);
            }
            catch (Exception ex)
            {
                _log.Adicionar(ex.Message);

                ErrorException = ex;
                return false;
            }
        }

        /// <summary>
        /// Obtém as marcações registradas pelo REP no período especificado e salva em arquivo o mesmo conteúdo que seria gravado no cartão de ponto eletrônico.
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="DataInicial">String de 8 dígitos (obrigatório) contendo a data inicial para busca dos dados no AFD. Formato: YYYYMMDD.</param>
        /// <param name="DataFinal">String de 8 dígitos (obrigatório) contendo a data final para busca dos dados no AFD. Formato: YYYYMMDD.</param>
        /// <param name="ArquivoAFD">Caminho e nome do arquivo que será gerado. Ex: C:\\Temp\\AFD.TXT</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        [DispId(4)]
        [ComVisible(true)]
        public bool LerAFD(string IP, int Porta, int Senha, string DataInicial, string DataFinal, string ArquivoAFD)
        {
            try
            {
                DataTable Tabela = null;
                string Lista = null;

                // With a file name given and no table, the internal method chooses the file
                // writer. NSR 0 starts from the first record.
                return LerAFD(IP, Porta, Senha, DataInicial, DataFinal, ArquivoAFD, ref Tabela, 0, ref Lista, null, null);
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);
                return false;
            }
        }

        /// <summary>
        /// Obtém os empregados cadastrados na DM-e (Declaração Mensal de Marcação) e salva em arquivo.
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="AdicionarCabecalho">Indica se será adicionado cabeçalho (campos na primeira linha do arquivo)</param>
        /// <param name="Arquivo">Caminho e nome do arquivo para que sejam gerados os dados</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        [DispId(5)]
        [ComVisible(true)]
        public bool LerEmpregados(string IP, int Porta, int Senha, string Arquivo, bool AdicionarCabecalho)
        {
            try
            {
                DataTable Tabela = null;
                string Lista = null;

                return LerEmpregados(IP, Porta, Senha, AdicionarCabecalho, Arquivo, ref Tabela, ref Lista, null, null);
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);
                return false;
            }
        }

        /// <summary>
        /// Envia um parâmetro de configuração do REP.
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="Parametro">Indica qual parâmetro a ser enviado</param>
        /// <param name="Valor">Valor a ser enviado</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        [DispId(6)]
        [ComVisible(true)]
        public bool EnviarConfiguracao(string IP, int Porta, int Senha, eParamSetConfig Parametro, string Valor)
        {
            try
            {
                byte[] Dados = new byte[1];

                if (!FormatarDadosEnviarConfiguracao(Parametro, Valor, ref Dados))
                    return false;

                // Valor is passed by ref, but write commands never change it, so the caller's
                // string stays the same.
                return EnviarDadosSYNC(IP, Porta, Senha, Dados, ref Valor, eSentidoDados.Enviando);

            }
            catch (Exception ex)
            {
                _log.Adicionar(ex.Message);

                ErrorException = ex;
                return false;
            }

        }

        /// <summary>
        /// Lê um parâmetro de configuração do REP.
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="Parametro">Indica qual parâmetro a ser obtido</param>
        /// <param name="Valor">Variável string a receber o parâmetro lido</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        [DispId(7)]
        [ComVisible(true)]
        public bool LerConfiguracao(string IP, int Porta, int Senha, eParamGetConfig Parametro, ref string Valor)
        {
            try
            {
                bool _Encontrado = false;

                // This loop checks that the value is a defined member. COM callers can pass any
                // integer, and C# accepts any integer cast to the enum.
                foreach (eParamGetConfig _PGC in Enum.GetValues(typeof(eParamGetConfig)))
                    if (Parametro == _PGC)
                    {
                        _Encontrado = true;
                        break;
                    }

                if (!_Encontrado)
                    throw new Exception();

                return LerConfiguracao(IP, Porta, Senha, (byte)Parametro, ref Valor);
            }
            catch
            {
                // The private overload handles its own exceptions, so this catch reports every
                // failure here as an unknown parameter.
                ErrorException = new Exception(string.Format("Parâmetro de configuração não reconhecido=[{0}]", Parametro.ToString()));
                return false;
            }
        }

        /// <summary>
        /// Obtém as marcações registradas pelo REP no período especificado e carrega em uma lista de strings.
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="DataInicial">String de 8 dígitos (obrigatório) contendo a data inicial que será utlizada no filtro. Formato: YYYYMMDD.</param>
        /// <param name="DataFinal">String de 8 dígitos (obrigatório) contendo a data final que será utlizada no filtro. Formato: YYYYMMDD.</param>
        /// <param name="Lista">Variável da lista que será retornada com as marcações do REP</param>
        /// <param name="NSR">Filtro do NSR inicial a ser utilizado na chamada do método. Se a chamada for nova, envie 0. Caso contrário, envie o próximo NSR a ser utilizado na iteração.</param>
        /// <param name="SeparadorCampo">Indica qual caractere será utilizado para separar os campos na lista. Ex: ";" ou "|".</param>
        /// <param name="SeparadorRegistro">Indica qual caractere será utilizado para separar os registros na lista. Ex: "\r\n".</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        [DispId(8)]
        [ComVisible(true)]
        public bool LerAFD_ViaLista(string IP, int Porta, int Senha, string DataInicial, string DataFinal, ref string Lista, int NSR, string SeparadorCampo, string SeparadorRegistro)
        {
            try
            {
                DataTable Tabela = null;
                // With no file and no table, the internal method falls through to the text list
                // writer.
                return LerAFD(IP, Porta, Senha, DataInicial, DataFinal, null, ref Tabela, NSR, ref Lista, SeparadorCampo, SeparadorRegistro);
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);
                return false;
            }
        }

        /// <summary>
        /// Obtém os empregados cadastrados na DM-e (Declaração Mensal de Marcação) e carrega em uma lista de strings.
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="Lista">Variável da lista que será retornada com os empregados do REP</param>
        /// <param name="SeparadorCampo">Indica qual caractere será utilizado para separar os campos na lista. Ex: ";" ou "|".</param>
        /// <param name="SeparadorRegistro">Indica qual caractere será utilizado para separar os registros na lista. Ex: "\r\n".</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        [DispId(9)]
        [ComVisible(true)]
        public bool LerEmpregados_ViaLista(string IP, int Porta, int Senha, ref string Lista, string SeparadorCampo, string SeparadorRegistro)
        {
            try
            {
                DataTable Tabela = null;
                return LerEmpregados(IP, Porta, Senha, false, null, ref Tabela, ref Lista, SeparadorCampo, SeparadorRegistro);
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);
                return false;
            }
        }

        /// <summary>
        /// Obtém todas as configurações do REP e carrega em um arquivo de texto.
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="Arquivo">Caminho e nome do arquivo para que sejam gerados os dados</param>
        /// <param name="AdicionarCabecalho">Indica se será adicionado cabeçalho (campos na primeira linha do arquivo)</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        [DispId(10)]
        [ComVisible(true)]
        public bool LerConfiguracoes(string IP, int Porta, int Senha, string Arquivo, bool AdicionarCabecalho)
        {
            try
            {
                DataTable Tabela = null;
                string Lista = null;

                return LerConfiguracoes(IP, Porta, Senha, Arquivo, AdicionarCabecalho, ref Tabela, ref Lista, null, null);
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);
                return false;
            }
        }

        /// <summary>
        /// Obtém todas as configurações do REP e carrega em uma lista de strings.
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="Lista">Variável da lista que será retornada com as configurações do REP</param>
        /// <param name="SeparadorCampo">Indica qual caractere será utilizado para separar os campos na lista. Ex: ";" ou "|".</param>
        /// <param name="SeparadorRegistro">Indica qual caractere será utilizado para separar os registros na lista. Ex: "\r\n".</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        [DispId(11)]
        [ComVisible(true)]
        public bool LerConfiguracoes_ViaLista(string IP, int Porta, int Senha, ref string Lista, string SeparadorCampo, string SeparadorRegistro)
        {
            try
            {
                DataTable Tabela = null;
                string Arquivo = null;

                return LerConfiguracoes(IP, Porta, Senha, Arquivo, false, ref Tabela, ref Lista, SeparadorCampo, SeparadorRegistro);
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);
                return false;
            }
        }

        /// <summary>
        /// O REP obtém o empregado (PIS) pelo crachá/Badge.
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="Cracha">Número do crachá/Badge do empregado</param>
        /// <param name="PIS">Variável que será retornada com o PIS correspondente ao crachá solicitado</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        [DispId(12)]
        [ComVisible(true)]
        public bool LerEmpregado_PeloCracha(string IP, int Porta, int Senha, string Cracha, ref string PIS)
        {
            try
            {
                // The command byte is followed by the badge in a 20-byte field, the same size used
                // when registering an employee.
                byte[] _DadosSinc = new byte[21];

                _DadosSinc[0] = 153; // LER EMPREGADO POR CRACHÁ

                _funcoes.CopiarStringParaByteArray(Cracha, 20, _DadosSinc, 1);

                string _Valor = "";
                bool _return = EnviarDadosSYNC(IP, Porta, Senha, _DadosSinc, ref _Valor, eSentidoDados.LerEmpregado_PeloCracha);

                if (!_return)
                    return false;

                // A successful exchange with no PIS still returns true, so an empty PIS means the
                // badge was not found, not that the call failed.
                if (_Valor != "")
                    PIS = _Valor.Trim();
                else
                    PIS = "";

                return true;


            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);
                return false;
            }
        }

        /// <summary>
        /// Grava no REP um template biométrico do empregado.
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="PIS">Número do PIS do empregado</param>
        /// <param name="Template">Template biométrico (512 bytes)</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        [DispId(13)]
        [ComVisible(true)]
        public bool CadastrarBiometria(string IP, int Porta, int Senha, string PIS, byte[] Template)
        {
            try
            {
                long _PIS = long.Parse(_funcoes.TirarCaracteresEstranhos(PIS));

                IPv4Valido(IP, ref IP);

                // Packet layout: command at 0, PIS at 1-6 (12 BCD digits), then the template.
                byte[] _DadosSinc = new byte[7 + Template.Length];

                _DadosSinc[0] = 54; // ESCRITA - BIOMETRIA

                byte[] Buff = new byte[1];

                _funcoes.ConverterInt64ParaBCD(_PIS, ref Buff, 12);

                Array.Copy(Buff, 0, _DadosSinc, 1, 6);

                Array.Copy(Template, 0, _DadosSinc, 7, Template.Length);

                string _Valor = "";

                return EnviarDadosSYNC(IP, Porta, Senha, _DadosSinc, ref _Valor, eSentidoDados.Enviando);
            }
            catch (Exception ex)
            {
                _log.Adicionar(ex.Message);

                ErrorException = ex;
                return false;
            }
        }

        /// <summary>
        /// Exclui do REP todos os templates biométricos do empregado.
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="PIS">Número do PIS do empregado</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        [DispId(14)]
        [ComVisible(true)]
        public bool ExcluirBiometriasEmpregado(string IP, int Porta, int Senha, string PIS)
        {
            try
            {
                long _PIS = long.Parse(_funcoes.TirarCaracteresEstranhos(PIS));

                IPv4Valido(IP, ref IP);

                byte[] _DadosSinc = new byte[7];

                _DadosSinc[0] = 55; // EXCLUIR - BIOMETRIAS DO EMPREGADO

                byte[] Buff = new byte[1];

                _funcoes.ConverterInt64ParaBCD(_PIS, ref Buff, 12);

                Array.Copy(Buff, 0, _DadosSinc, 1, 6);

                string _Valor = "";

                return EnviarDadosSYNC(IP, Porta, Senha, _DadosSinc, ref _Valor, eSentidoDados.Enviando);
            }
            catch (Exception ex)
            {
                _log.Adicionar(ex.Message);

                ErrorException = ex;
                return false;
            }
        }

        #endregion

        #region MÉTODOS PÚBLICOS - ADMINISTRAÇÃO DO REP

        /// <summary>
        /// Obtém um DataTable com as marcações registradas pelo REP no período especificado (Formato do DataTable=AFD - Arquivo Fonte de Dados)
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="DataInicial">String de 8 dígitos (obrigatório) contendo a data inicial que será utlizada no filtro. Formato: YYYYMMDD.</param>
        /// <param name="DataFinal">String de 8 dígitos (obrigatório) contendo a data final que será utlizada no filtro. Formato: YYYYMMDD.</param>
        /// <param name="Tabela">Variável que será retornada com o DataTable do AFD.</param>
        /// <param name="NSR">Filtro do NSR inicial a ser utilizado na chamada do método. Se a chamada for nova, envie 0. Caso contrário, envie o próximo NSR a ser utilizado na iteração.</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        [ComVisible(false)]
        public bool LerAFD(string IP, int Porta, int Senha, string DataInicial, string DataFinal, ref DataTable Tabela, int NSR)
        {
            try
            {
                string Lista = null;
                // A new non-null table is what makes the internal method fill a DataTable and not
                // a list.
                Tabela = new DataTable();

                return LerAFD(IP, Porta, Senha, DataInicial, DataFinal, null, ref Tabela, NSR, ref Lista, null, null);
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);
                return false;
            }
        }

        /// <summary>
        /// Obtém um DataTable com os empregados cadastrados na lista do DM-e (Declaração Mensal de Marcação).
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="Tabela">Variável que será retornada com o DataTable da lista de empregados do DM-e.</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        [ComVisible(false)]
        public bool LerEmpregados(string IP, int Porta, int Senha, ref DataTable Tabela)
        {
            try
            {
                string Lista = null;
                Tabela = new DataTable();

                return LerEmpregados(IP, Porta, Senha, false, null, ref Tabela, ref Lista, null, null);
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);
                return false;
            }
        }

        /// <summary>
        /// Obtém um DataTable de todas as configurações do REP.
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="Tabela">Variável que será retornada com o DataTable das configurações do REP.</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        [ComVisible(false)]
        public bool LerConfiguracoes(string IP, int Porta, int Senha, ref DataTable Tabela)
        {
            try
            {
                string Lista = null;
                Tabela = new DataTable();

                return LerConfiguracoes(IP, Porta, Senha, null, false, ref Tabela, ref Lista, null, null);
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);
                return false;
            }
        }

        #endregion

        #region MÉTODOS PRIVADOS - INTERNOS

        /// <summary>
        /// (INTERNO)
        /// Método interno que será utilizado pelos métodos públicos do AFD para obter as marcações dos empregados no sistema do REP.
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="DataInicial">Período solicitado - De</param>
        /// <param name="DataFinal">Período solicitado - Até</param>
        /// <param name="ArquivoAFD">Nome/Caminho do arquivo que será gerado com o AFD solicitado</param>
        /// <param name="Tabela">DataTable em memória com as marcações solicitadas</param>
        /// <param name="NSR">Filtro do NSR inicial a ser utilizado na chamada do método. Se a chamada for nova, envie 0. Caso contrário, envie o próximo NSR a ser utilizado na iteração.</param>
        /// <param name="Lista">Lista em memória com as marcações solicitadas</param>
        /// <param name="SeparadorCampo">Indica qual caractere será utilizado para separar os campos na lista. Ex: ";" ou "|".</param>
        /// <param name="SeparadorRegistro">Indica qual caractere será utilizado para separar os registros na lista. Ex: "\r\n".</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool LerAFD(string IP, int Porta, int Senha, string DataInicial, string DataFinal, string ArquivoAFD, ref DataTable Tabela, int NSR, ref string Lista, string SeparadorCampo, string SeparadorRegistro)
        {
            cAFD _AFD = null;

            try
            {
                IPv4Valido(IP, ref IP);

                short _AnoInicial = 0;
                byte _MesInicial = 0;
                byte _DiaInicial = 0;
                short _AnoFinal = 0;
                byte _MesFinal = 0;
                byte _DiaFinal = 0;

                // DataInicial and DataFinal must have at least 8 characters in YYYYMMDD form. A
                // shorter string makes Substring throw, and the outer catch turns that into a
                // false return. Years are accepted only from 2010 to 2099.
                if (!VerificarCampoInt16("Ano Inicial", DataInicial.Substring(0, 4), 2010, 2099, ref _AnoInicial))
                    return false;

                if (!VerificarCampoByte("Mês Inicial", DataInicial.Substring(4, 2), 1, 12, ref _MesInicial))
                    return false;

                if (!VerificarCampoByte("Dia Inicial", DataInicial.Substring(6, 2), 1, 31, ref _DiaInicial))
                    return false;

                if (!VerificarCampoInt16("Ano Final", DataFinal.Substring(0, 4), 2010, 2099, ref _AnoFinal))
                    return false;

                if (!VerificarCampoByte("Mês Final", DataFinal.Substring(4, 2), 1, 12, ref _MesFinal))
                    return false;

                if (!VerificarCampoByte("Dia Final", DataFinal.Substring(6, 2), 1, 31, ref _DiaFinal))
                    return false;

                // This text is built only for the error message, as D/M/YYYY without zero padding.
                // For example, 5 March 2024 becomes "5/3/2024".
                StringBuilder Data = new StringBuilder();

                Data.Append(_DiaInicial);
                Data.Append("/");
                Data.Append(_MesInicial);
                Data.Append("/");
                Data.Append(_AnoInicial);

                try
                {
                    // The range checks above still let through dates such as 31/02. Building a
                    // DateTime rejects them. The object itself is not used.
                    new DateTime(_AnoInicial, _MesInicial, _DiaInicial);
                }
                catch (Exception)
                {
                    ErrorException = new Exception(string.Format("Formato de data inicial inválido=[{0}]", Data.ToString()));
                    return false;
                }

                Data = new StringBuilder();

                Data.Append(_DiaFinal);
                Data.Append("/");
                Data.Append(_MesFinal);
                Data.Append("/");
                Data.Append(_AnoFinal);

                try
                {
                    new DateTime(_AnoFinal, _MesFinal, _DiaFinal);
                }
                catch (Exception)
                {
                    ErrorException = new Exception(string.Format("Formato de data final inválido=[{0}]", Data.ToString()));
                    return false;
                }

                string _Cabecalho = "";

                // The header (parameter 220) is read before the output is created because Abrir
                // needs it as the first record. If the read fails, nothing is opened and no
                // partial file is left.
                if (!LerConfiguracao(IP, Porta, Senha, (byte)220, ref _Cabecalho))
                    return false;

                // Output precedence is file name first, then a non-null table, then a text list.
                // The public DataTable overloads assign a new DataTable before calling, and that
                // is what selects the table writer.
                if (ArquivoAFD != null)
                    _AFD = new cArqAFD(ArquivoAFD);

                else if (Tabela != null)
                    _AFD = new cTabAFD();

                else
                    _AFD = new cListaAFD(SeparadorCampo, SeparadorRegistro);


                _AFD.Abrir(_Cabecalho, DataInicial, DataFinal);

                // A negative NSR is treated as a new call, so after the increment below the first
                // record requested is 1.
                if (NSR < 0)
                    NSR = 0;

                // The caller passes the last NSR it already holds, and the request asks for the
                // record after it. A new call with 0 becomes a request for NSR 1. A caller that
                // got NSR 500 last time passes 500 and the request starts at 501.
                NSR++;

                byte[] _DadosSinc = new byte[13];

                _DadosSinc[0] = 151; //SINCRO. EVENTOS ASSINADOS CHAVE PRIVADA

                // Bytes 1-4 of the request carry the NSR in BitConverter order, which is
                // little-endian on the usual x86/x64 hosts. Bytes 5-12 carry the start and end
                // dates as year (2 bytes), month, day.
                Array.Copy(BitConverter.GetBytes(NSR), 0, _DadosSinc, 1, 4);

                _DadosSinc[5] = BitConverter.GetBytes(_AnoInicial)[0];
                _DadosSinc[6] = BitConverter.GetBytes(_AnoInicial)[1];
                _DadosSinc[7] = _MesInicial;
                _DadosSinc[8] = _DiaInicial;
                _DadosSinc[9] = BitConverter.GetBytes(_AnoFinal)[0];
                _DadosSinc[10] = BitConverter.GetBytes(_AnoFinal)[1];
                _DadosSinc[11] = _MesFinal;
                _DadosSinc[12] = _DiaFinal;

                string _Resposta = "";

                byte _HeaderResposta = 0;

                do
                {
                    _Resposta = "";

                    if (!EnviarDadosSYNC(IP, Porta, Senha, _DadosSinc, ref _Resposta, eSentidoDados.LerAFD))
                    {
                        // The writer is closed even on a failed exchange, so whatever records were
                        // already received still reach the table or list passed by ref.
                        _AFD.Fechar(ref Tabela, ref Lista);
                        return false;
                    }

                    if (_Resposta != "")
                    {
                        // Position 9 is the record type digit. TratarRespostaLerAFD always writes
                        // the NSR as exactly 9 digits and then one type digit. For example,
                        // "0000001232..." has NSR 123 and type 2.
                        _HeaderResposta = byte.Parse(_Resposta.Substring(9, 1));

                        _AFD.GravarRegistro(_HeaderResposta, _Resposta);

                        // The first 9 characters are the NSR just received. That NSR becomes the
                        // base for the next request. A zero here, or a failed parse, ends the
                        // loop.
                        int.TryParse(_Resposta.Substring(0, 9), out NSR);

                        if (NSR == 0)
                            _Resposta = "";

                        else
                        {
                            // Unlike the employee loop, this one increments the NSR before asking
                            // again. The request therefore names the next record, not the one
                            // already received.
                            NSR++;
                            Array.Copy(BitConverter.GetBytes(NSR), 0, _DadosSinc, 1, 4);
                        }
                    }

                }
                while (_Resposta != "");

                _AFD.Fechar(ref Tabela, ref Lista);

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                // _AFD is null when the failure happened before it was created, for example during
                // date validation. Only an opened writer is closed.
                if (_AFD != null)
                    _AFD.Fechar(ref Tabela, ref Lista);

                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno que será utilizado pelos métodos públicos do configurações para ler as configurações do sistema do REP.
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="Arquivo">Nome/Caminho do arquivo que será gerado com as configurações do REP</param>
        /// <param name="AdicionarCabecalho">Indica se será adicionado cabeçalho (campos na primeira linha do arquivo)</param>
        /// <param name="Tabela">DataTable em memória com as configurações do REP</param>
        /// <param name="Lista">Lista em memória com as configurações do REP</param>
        /// <param name="SeparadorCampo">Indica qual caractere será utilizado para separar os campos na lista. Ex: ";" ou "|".</param>
        /// <param name="SeparadorRegistro">Indica qual caractere será utilizado para separar os registros na lista. Ex: "\r\n".</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool LerConfiguracoes(string IP, int Porta, int Senha, string Arquivo, bool AdicionarCabecalho, ref DataTable Tabela, ref string Lista, string SeparadorCampo, string SeparadorRegistro)
        {
            cConfiguracoes _Configuracoes = null;

            try
            {
                IPv4Valido(IP, ref IP);

                if (Arquivo != null)
                    _Configuracoes = new cArqConfiguracoes(Arquivo);
                else
                {
                    if (Tabela != null)
                        _Configuracoes = new cTabConfiguracoes();
                    else
                        _Configuracoes = new cListaConfiguracoes(SeparadorCampo, SeparadorRegistro);


                }
                _Configuracoes.Abrir(AdicionarCabecalho);


                string Valor = "";

                cFuncoes F = new cFuncoes();

                // Enum.GetValues returns members in ascending numeric order, so settings are read
                // from EnderecoIP (101) up to NumeroSerieCompleto (219), one UDP exchange each.
                // The first failure stops the rest, and the records already written are still
                // closed out.
                foreach (eParamGetConfig _PGC in Enum.GetValues(typeof(eParamGetConfig)))
                {
                    // This resolves to the public overload, which checks the enum value and then
                    // delegates. Valor is reused between iterations.
                    if (!LerConfiguracao(IP, Porta, Senha, _PGC, ref Valor))
                    {
                        _Configuracoes.Fechar(ref Tabela, ref Lista);
                        return false;
                    }

                    // Each record is "name;value" with a fixed ';' whatever separators were given
                    // to the list writer. Spaces are removed from the value first.
                    _Configuracoes.GravarRegistro(string.Format("{0};{1}", _PGC.ToString(), F.TirarEspacos(Valor)));
                }

                _Configuracoes.Fechar(ref Tabela, ref Lista);

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                if (_Configuracoes != null)
                    _Configuracoes.Fechar(ref Tabela, ref Lista);

                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno que será utilizado pelos métodos públicos do empregados para obter as marcações dos empregados no sistema do REP.
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="AdicionarCabecalho">Indica se será adicionado cabeçalho (campos na primeira linha do arquivo)</param>
        /// <param name="Arquivo">Nome/Caminho do arquivo que será gerado com os cadastros de empregados</param>
        /// <param name="Tabela">DataTable em memória com os cadastros de empregados</param>
        /// <param name="Lista">Lista em memória com os cadastros de empregados</param>
        /// <param name="SeparadorCampo">Indica qual caractere será utilizado para separar os campos na lista. Ex: ";" ou "|".</param>
        /// <param name="SeparadorRegistro">Indica qual caractere será utilizado para separar os registros na lista. Ex: "\r\n".</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool LerEmpregados(string IP, int Porta, int Senha, bool AdicionarCabecalho, string Arquivo, ref DataTable Tabela, ref string Lista, string SeparadorCampo, string SeparadorRegistro)
        {
            cCadEmpregados _CadastroEmpregados = null;

            try
            {
                IPv4Valido(IP, ref IP);

                int NSR = 0;

                if (Arquivo != null)
                    _CadastroEmpregados = new cArqEmpregados(Arquivo);
                else
                {
                    if (Tabela != null)
                        _CadastroEmpregados = new cTabEmpregados();
                    else
                        _CadastroEmpregados = new cListaEmpregados(SeparadorCampo, SeparadorRegistro);
                }

                _CadastroEmpregados.Abrir(AdicionarCabecalho);

                byte[] _DadosSinc = new byte[5];

                _DadosSinc[0] = 152; // REFERENTE A LEITURA DOS VÍNCULOS (DM-E)

                // An employee read always starts from NSR 0. The device's reply drives each later
                // request.
                Array.Copy(BitConverter.GetBytes(NSR), 0, _DadosSinc, 1, 4);


                string _Valor = "";

                do
                {
                    _Valor = "";

                    if (!EnviarDadosSYNC(IP, Porta, Senha, _DadosSinc, ref _Valor, eSentidoDados.LerEmpregados))
                    {
                        _CadastroEmpregados.Fechar(ref Tabela, ref Lista);
                        return false;
                    }

                    if (_Valor != "")
                    {
                        // The value from TratarRespostaLerEmpregados is a 6-digit NSR, then ';',
                        // then the employee fields. Substring(7) skips the NSR and the separator.
                        // "000045;012345678901;NAME;CARD;1" therefore stores
                        // "012345678901;NAME;CARD;1".
                        string _NSR = _Valor.Substring(0, 6);
                        string _DadosEmpregados = _Valor.Substring(7);

                        _CadastroEmpregados.GravarRegistro(_DadosEmpregados);

                        // The returned NSR is sent back unchanged in the next request, with no
                        // increment. A zero, or a value that fails to parse, ends the loop.
                        int.TryParse(_NSR, out NSR);

                        if (NSR == 0)
                            _Valor = "";

                        else
                            Array.Copy(BitConverter.GetBytes(NSR), 0, _DadosSinc, 1, 4);
                    }

                }
                while (_Valor != "");

                _CadastroEmpregados.Fechar(ref Tabela, ref Lista);

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                if (_CadastroEmpregados != null)
                    _CadastroEmpregados.Fechar(ref Tabela, ref Lista);

                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'LerConfiguracao' currespondente aos parâmetros de configuração do REP.
        /// </summary>
        /// <param name="Parametro">Indica qual parâmetro a ser obtido</param>
        /// <param name="Valor"> Variável string a receber o parâmetro lido</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool LerConfiguracao(string IP, int Porta, int Senha, byte Parametro, ref string Valor)
        {
            try
            {
                byte[] _Dados = new byte[1];

                if (!FormatarDadosLerConfiguracao(Parametro, ref _Dados))
                    return false;

                return EnviarDadosSYNC(IP, Porta, Senha, _Dados, ref Valor, eSentidoDados.Recebendo);

            }
            catch (Exception ex)
            {
                _log.Adicionar(ex.Message);

                ErrorException = ex;
                return false;
            }

        }

        /// <summary>
        /// (INTERNO)
        /// Resposta de leitura do 'LerAFD'
        /// </summary>
        /// <param name="Pacote">Pacote de resposta do REP</param>
        /// <param name="Valor">Dados da marcação que foi lida</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool TratarRespostaLerAFD(byte[] Pacote, ref string Valor)
        {
            try
            {
                // Every response has the command byte at 0 and the status byte at 1, and the
                // status is checked before this runs. The payload starts at byte 2, and here bytes
                // 2-5 are the NSR.
                int _NSR = BitConverter.ToInt32(Pacote, 2);

                // An NSR of 0 means there is no record. Valor is left as the caller set it (""),
                // and that empty value is what stops the read loop in LerAFD.
                if (_NSR == 0)
                    return true;

                byte _TipoRegistro = Pacote[6];
                short _AnoMarcacao = BitConverter.ToInt16(Pacote, 7);
                byte _DiaMarcacao = Pacote[9];
                byte _MesMarcacao = Pacote[10];
                byte _HoraMarcacao = Pacote[11];
                byte _MinutoMarcacao = Pacote[12];

                StringBuilder _Retorno = new StringBuilder();

                // The common prefix is the 9-digit NSR, the type digit, then month, day, year,
                // hour and minute, all zero-padded. For example, NSR 123, type 3, day 5, month 3,
                // 2024, 10:07 gives "0000001233030520241007".
                _Retorno.Append(_NSR.ToString().PadLeft(9, '0'));
                _Retorno.Append(_TipoRegistro.ToString());
                // The output order is month before day, while the packet holds the day at byte 9
                // and the month at byte 10.
                _Retorno.Append(_MesMarcacao.ToString().PadLeft(2, '0'));
                _Retorno.Append(_DiaMarcacao.ToString().PadLeft(2, '0'));
                _Retorno.Append(_AnoMarcacao.ToString().PadLeft(4, '0'));
                _Retorno.Append(_HoraMarcacao.ToString().PadLeft(2, '0'));
                _Retorno.Append(_MinutoMarcacao.ToString().PadLeft(2, '0'));

                switch (_TipoRegistro)
                {
                    case 2: // MARCAÇÃO DE PONTO
                        byte _Relogio = Pacote[13];

                        Int64 _CPFCNPJ = 0;
                        // Type 2 layout: CPF/CNPJ as 7 BCD bytes (14 digits) at 14, PIS as 6 BCD
                        // bytes (12 digits) at 21, the name in 150 bytes at 27, and the location
                        // in 100 bytes at 177. The packet must therefore be at least 277 bytes
                        // long.
                        _funcoes.ConverterBCDParaInt64(Pacote, 14, 7, ref _CPFCNPJ);

                        Int64 PIS = BitConverter.ToInt64(Pacote, 21);
                        _funcoes.ConverterBCDParaInt64(Pacote, 21, 6, ref PIS);

                        string _Razao = _funcoes.CopiarByteArrayParaString(Pacote, 27, 150);

                        string _Local = _funcoes.CopiarByteArrayParaString(Pacote, 177, 100);

                        // The clock byte is appended with no padding, so its text width is 1 to 3
                        // characters depending on the value. The fields after it start at a
                        // position that depends on that width.
                        _Retorno.Append(_Relogio);
                        _Retorno.Append(_CPFCNPJ.ToString().PadLeft(14, '0'));
                        _Retorno.Append(PIS.ToString().PadLeft(12, '0'));
                        _Retorno.Append(_Razao.PadRight(150, ' '));
                        _Retorno.Append(_Local.PadRight(100, ' '));

                        break;
                    case 3: // EVENTO SAÍDA/ENTRADA DE ENERGIA
                        Int64 _PIS = 0;
                        // Type 3 carries only a 12-digit BCD PIS right after the common date and
                        // time fields.
                        _funcoes.ConverterBCDParaInt64(Pacote, 13, 6, ref _PIS);

                        _Retorno.Append(_PIS.ToString().PadLeft(12, '0'));

                        break;
                    case 4: // EVENTO ALTERAÇÃO DE DATA/HORA

                        // Type 4 carries the new date and time at 13-18: year (2 bytes), month,
                        // day, hour, minute. It is written in the output as DDMMYYYYhhmm.
                        short _Ano = BitConverter.ToInt16(Pacote, 13);
                        byte _Mes = Pacote[15];
                        byte _Dia = Pacote[16];
                        byte _Hora = Pacote[17];
                        byte _Minuto = Pacote[18];

                        _Retorno.Append(_Dia.ToString().PadLeft(2, '0'));
                        _Retorno.Append(_Mes.ToString().PadLeft(2, '0'));
                        _Retorno.Append(_Ano.ToString().PadLeft(4, '0'));
                        _Retorno.Append(_Hora.ToString().PadLeft(2, '0'));
                        _Retorno.Append(_Minuto.ToString().PadLeft(2, '0'));

                        break;
                    case 5: // CADASTRO INCLUIR/ALTERAR/EXCLUIR EMPREGADO

                        // The operation code is a single byte taken as a character. The PIS at 14
                        // and the 52-byte name at 20 follow it.
                        char _TipoOperacao = (char)Pacote[13];

                        Int64 _PISAlterado = 0;
                        _funcoes.ConverterBCDParaInt64(Pacote, 14, 6, ref _PISAlterado);

                        string _Nome = _funcoes.CopiarByteArrayParaString(Pacote, 20, 52);

                        _Retorno.Append(_TipoOperacao);
                        _Retorno.Append(_PISAlterado.ToString().PadLeft(12, '0'));
                        _Retorno.Append(_Nome.PadRight(52, ' '));

                        break;

                    // Any other record type makes the whole read fail. The caller then stops the
                    // loop and closes the output with what it has so far.
                    default:
                        _log.Adicionar(string.Format("Código de retorno inválido.[{0}]", _TipoRegistro.ToString()));
                        return false;
                }

                Valor = _Retorno.ToString();

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Resposta de leitura do 'LerEmpregados'
        /// </summary>
        /// <param name="Pacote">Pacote de resposta do REP</param>
        /// <param name="Valor">Dados do empregado que foi lido</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool TratarRespostaLerEmpregados(byte[] Pacote, ref string Valor)
        {
            try
            {
                int _NSR = BitConverter.ToInt32(Pacote, 2);

                if (_NSR == 0)
                    return true;

                StringBuilder _Retorno = new StringBuilder();

                // Employee NSRs use 6 digits here, and the caller depends on that when it cuts the
                // first 6 characters.
                _Retorno.Append(_NSR.ToString().PadLeft(6, '0'));
                _Retorno.Append(";");

                Int64 _PIS = 0;
                // Employee record layout: PIS as 6 BCD bytes at 6, name at 12-63 (52 bytes), badge
                // at 64-83 (20 bytes), biometrics flag at 84. These match the sizes used when
                // registering an employee.
                _funcoes.ConverterBCDParaInt64(Pacote, 6, 6, ref _PIS);

                _Retorno.Append(_PIS.ToString().PadLeft(12, '0'));
                _Retorno.Append(";");

                StringBuilder _Nome = new StringBuilder();

                // Each byte becomes one char directly, so only single-byte text round-trips. The
                // name ends at the first zero byte or after 52 bytes.
                for (int J = 12; J < 64; J++)
                {
                    if (Pacote[J] == 0)
                        break;

                    _Nome.Append((char)Pacote[J]);
                }

                _Retorno.Append(_Nome.ToString());
                _Retorno.Append(";");

                StringBuilder _Cracha = new StringBuilder();

                for (int J = 64; J < 84; J++)
                {
                    if (Pacote[J] == 0)
                        break;

                    _Cracha.Append((char)Pacote[J]);
                }

                _Retorno.Append(_Cracha.ToString());
                _Retorno.Append(";");

                // The biometrics flag is written as a number, normally 0 or 1, not as True/False.
                _Retorno.Append(Pacote[84]);

                Valor = _Retorno.ToString();

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Resposta de leitura do 'LerEmpregado_PeloCracha'
        /// </summary>
        /// <param name="Pacote">Pacote de resposta do REP</param>
        /// <param name="Valor">Dados do empregado que foi lido</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool TratarRespostaLerEmpregado_PeloCracha(byte[] Pacote, ref string Valor)
        {
            try
            {
                Int64 _PIS = 0;
                // In this reply the PIS sits right after the status byte, as 6 BCD bytes.
                _funcoes.ConverterBCDParaInt64(Pacote, 2, 6, ref _PIS);

                // PIS 0 means no employee has this badge. Valor stays "", and the public method
                // then returns true with an empty PIS.
                if (_PIS == 0)
                    return true;

                // The PIS is always returned as 12 digits. For example, 12345678901 becomes
                // "012345678901".
                Valor = _PIS.ToString().PadLeft(12, '0');

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'LerConfiguracao' para coletar os dados de retorno do REP
        /// </summary>
        /// <param name="Pacote">Pacote de resposta do REP</param>
        /// <param name="Valor">Variável String que será usada como retorno do pacote formatado</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool TratarRespostaDeLeitura(byte[] Pacote, ref string Valor)
        {
            try
            {
                byte _Tipo = Pacote[0];
                eParamGetConfig _Parametro;

                try
                {
                    // Casting a byte to an enum never throws in C#. An unknown code falls through
                    // to the default branch, which returns true and leaves Valor unchanged.
                    _Parametro = (eParamGetConfig)_Tipo;
                }
                catch
                {
                    ErrorException = new Exception(string.Format("Tipo de resposta não reconhecida. Comando=[{0}]", _Tipo));
                    return false;
                }

                switch (_Parametro)
                {
                    case eParamGetConfig.EnderecoIP:
                    case eParamGetConfig.MascaraRede:
                    case eParamGetConfig.Roteador:
                        return FormatarDadosLerTipoIP(Pacote, ref Valor);

                    case eParamGetConfig.PortaUDP:
                    case eParamGetConfig.NumeroModelo:
                    case eParamGetConfig.NumeroFabricante:
                        return FormatarDadosLerTipoUInt16(Pacote, ref Valor);

                    case eParamGetConfig.TipoIdentificacao:
                    case eParamGetConfig.TipoDocumento:
                    case eParamGetConfig.StatusPapel:
                        return FormatarDadosLerTipoByte(Pacote, ref Valor);

                    case eParamGetConfig.InicioHorarioVerao:
                    case eParamGetConfig.FimHorarioVerao:
                    case eParamGetConfig.HorarioAtual:
                    case eParamGetConfig.InicioOperacao:
                    case eParamGetConfig.UltimoRegistro:
                        return FormatarDadosLerTipoDataHora(Pacote, ref Valor);

                    case eParamGetConfig.Empregador:
                    case eParamGetConfig.Local:
                        return FormatarDadosLerTipoString(Pacote, ref Valor);

                    case eParamGetConfig.MacAddress:
                        return FormatarDadosLerTipoMacAddress(Pacote, ref Valor);

                    case eParamGetConfig.Documento:
                        return FormatarDadosLerTipoBCD(Pacote, 7, ref Valor);

                    case eParamGetConfig.CEI:
                        return FormatarDadosLerTipoBCD(Pacote, 6, ref Valor);

                    case eParamGetConfig.NumeroSerie:
                    case eParamGetConfig.QtdeEmpregados:
                    case eParamGetConfig.QtdeLancamentos:
                    case eParamGetConfig.NsrAtual:
                    case eParamGetConfig.RegistrosLivres:
                    case eParamGetConfig.TamanhoMRP:
                    case eParamGetConfig.EspacoLivre:
                        return FormatarDadosLerTipoUInt32(Pacote, ref Valor);

                    case eParamGetConfig.NumeroSerieCompleto:
                        return FormatarDadosLerTipoNumeroSerieCompleto(Pacote, ref Valor);

                    // Code 220 has no member in eParamGetConfig. It is the AFD header requested by
                    // LerAFD, so it is matched by its number.
                    case (eParamGetConfig)220:
                        return FormatarDadosLerTipoCabecalho(Pacote, ref Valor);

                    default:
                        return true;

                }
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                return false;
            }

        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'LerConfiguracao' para formatar os dados do REP
        /// </summary>
        /// <param name="Parametro">Indica qual parâmetro a ser obtido</param>
        /// <param name="Dados">Variável byte array que será usada para o envio da solicitação ao REP</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool FormatarDadosLerConfiguracao(byte Parametro, ref byte[] Dados)
        {

            try
            {
                // A read request is only the parameter code, sent as one byte.
                Dados = new byte[1];
                Dados[0] = Parametro;
            }
            catch (Exception)
            {
                ErrorException = new Exception(string.Format("Parâmetro inválido. Parâmetro=[{0}]", Parametro.ToString()));
                return false;
            }

            return true;
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'TratarRespostaDeLeitura' para tratar os parâmetros formatados em IP.
        /// </summary>
        /// <param name="Dados">Pacote de resposta do REP</param>
        /// <param name="Valor">Variável string de retorno do pacote formatado</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool FormatarDadosLerTipoIP(byte[] Dados, ref string Valor)
        {
            try
            {
                Valor = string.Format("{0}.{1}.{2}.{3}", Dados[2], Dados[3], Dados[4], Dados[5]);

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'TratarRespostaDeLeitura' para tratar os parâmetros retornados como MacAddress.
        /// </summary>
        /// <param name="Dados">Pacote de resposta do REP</param>
        /// <param name="Valor">Variável string de retorno do pacote formatado</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool FormatarDadosLerTipoMacAddress(byte[] Dados, ref string Valor)
        {
            try
            {
                // Six bytes, each as two uppercase hex digits, joined with '-'. For example,
                // "00-1A-2B-3C-4D-5E".
                Valor = string.Format("{0}-{1}-{2}-{3}-{4}-{5}", Dados[2].ToString("X2"), Dados[3].ToString("X2"), Dados[4].ToString("X2"), Dados[5].ToString("X2"), Dados[6].ToString("X2"), Dados[7].ToString("X2"));

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'TratarRespostaDeLeitura' para tratar os parâmetros retornados como UInt16.
        /// </summary>
        /// <param name="Dados">Pacote de resposta do REP</param>
        /// <param name="Valor">Variável string de retorno do pacote formatado</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool FormatarDadosLerTipoUInt16(byte[] Dados, ref string Valor)
        {
            try
            {
                Valor = BitConverter.ToUInt16(Dados, 2).ToString();

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'TratarRespostaDeLeitura' para tratar os parâmetros retornados como NumeroSerieCompleto.
        /// </summary>
        /// <param name="Dados">Pacote de resposta do REP</param>
        /// <param name="Valor">Variável string de retorno do pacote formatado</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool FormatarDadosLerTipoNumeroSerieCompleto(byte[] Dados, ref string Valor)
        {
            try
            {
                StringBuilder _Numero = new StringBuilder();

                // The serial number is two 16-bit values padded to 5 digits, then a 32-bit value
                // padded to 7, for 17 characters. For example, 12, 3 and 456 give
                // "00012000030000456".
                _Numero.Append(BitConverter.ToUInt16(Dados, 2).ToString().PadLeft(5, '0'));
                _Numero.Append(BitConverter.ToUInt16(Dados, 4).ToString().PadLeft(5, '0'));
                _Numero.Append(BitConverter.ToUInt32(Dados, 6).ToString().PadLeft(7, '0'));

                Valor = _Numero.ToString();

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'TratarRespostaDeLeitura' para tratar os parâmetros retornados como Cabecalho.
        /// </summary>
        /// <param name="Dados">Pacote de resposta do REP</param>
        /// <param name="Valor">Variável string de retorno do pacote formatado</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool FormatarDadosLerTipoCabecalho(byte[] Dados, ref string Valor)
        {
            try
            {
                // Header layout: document type at byte 2, document as 7 BCD bytes at 3-9, CEI as 6
                // BCD bytes at 10-15, employer name at 16-165, then the serial number parts at
                // 166-173. The result is 1+14+12+150+17 = 194 characters.
                StringBuilder _Cabecalho = new StringBuilder();

                _Cabecalho.Append(Dados[2].ToString());

                Int64 _Documento = 0;
                Int64 _CEI = 0;

                _funcoes.ConverterBCDParaInt64(Dados, 3, 7, ref _Documento);

                _Cabecalho.Append(_Documento.ToString().PadLeft(14, '0'));

                _funcoes.ConverterBCDParaInt64(Dados, 10, 6, ref _CEI);

                _Cabecalho.Append(_CEI.ToString().PadLeft(12, '0'));

                StringBuilder _Razao = new StringBuilder();

                for (int J = 16; J < 166; J++)
                {
                    if (Dados[J] == 0)
                        break;

                    _Razao.Append((char)Dados[J]);
                }

                _Cabecalho.Append(_Razao.ToString().PadRight(150, ' '));

                // The serial number uses the same 5+5+7 digit layout as
                // FormatarDadosLerTipoNumeroSerieCompleto.
                _Cabecalho.Append(BitConverter.ToUInt16(Dados, 166).ToString().PadLeft(5, '0'));
                _Cabecalho.Append(BitConverter.ToUInt16(Dados, 168).ToString().PadLeft(5, '0'));
                _Cabecalho.Append(BitConverter.ToUInt32(Dados, 170).ToString().PadLeft(7, '0'));

                Valor = _Cabecalho.ToString();

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'TratarRespostaDeLeitura' para tratar os parâmetros retornados como UInt32.
        /// </summary>
        /// <param name="Dados">Pacote de resposta do REP</param>
        /// <param name="Valor">Variável string de retorno do pacote formatado</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool FormatarDadosLerTipoUInt32(byte[] Dados, ref string Valor)
        {
            try
            {
                Valor = BitConverter.ToUInt32(Dados, 2).ToString();

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        ///  Método interno utilizado pelo método 'TratarRespostaDeLeitura' para tratar os parâmetros retornados como Binario Code Decimal.
        /// </summary>
        /// <param name="Dados">Pacote de resposta do REP</param>
        /// <param name="Tamanho">Tamanho que será utilizado na leitura</param>
        /// <param name="Valor">Variável string de retorno do pacote formatado</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool FormatarDadosLerTipoBCD(byte[] Dados, byte Tamanho, ref string Valor)
        {
            try
            {
                Int64 _Numero = 0;

                _funcoes.ConverterBCDParaInt64(Dados, 2, Tamanho, ref _Numero);

                // Each BCD byte holds two digits, so the padding width is twice the byte count.
                // The 7-byte document gives 14 digits and the 6-byte CEI gives 12.
                Valor = _Numero.ToString().PadLeft(Tamanho * 2, '0');

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'TratarRespostaDeLeitura' para tratar os parâmetros retornados como Byte.
        /// </summary>
        /// <param name="Dados">Pacote de resposta do REP</param>
        /// <param name="Valor">Variável string de retorno do pacote formatado</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool FormatarDadosLerTipoByte(byte[] Dados, ref string Valor)
        {
            try
            {
                Valor = Dados[2].ToString();

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'TratarRespostaDeLeitura' para tratar os parâmetros formatados em DataHora.
        /// </summary>
        /// <param name="Dados">Pacote de resposta do REP</param>
        /// <param name="Valor">Variável string de retorno do pacote formatado</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool FormatarDadosLerTipoDataHora(byte[] Dados, ref string Valor)
        {
            try
            {
                // Year as 4 digits, then the five following bytes as 2 digits each. The result is
                // 14 characters, the same length FormatarDadosEnviarTipoDataHora requires for
                // input.
                Valor = BitConverter.ToInt16(Dados, 2).ToString().PadLeft(4, '0') + Dados[4].ToString().PadLeft(2, '0') + Dados[5].ToString().PadLeft(2, '0') + Dados[6].ToString().PadLeft(2, '0') + Dados[7].ToString().PadLeft(2, '0') + Dados[8].ToString().PadLeft(2, '0');

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'TratarRespostaDeLeitura' para tratar os parâmetros retornados como String.
        /// </summary>
        /// <param name="Dados">Pacote de resposta do REP</param>
        /// <param name="Valor">Variável string de retorno do pacote formatado</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool FormatarDadosLerTipoString(byte[] Dados, ref string Valor)
        {
            try
            {
                StringBuilder Texto = new StringBuilder();

                // The text runs from byte 2 to the first zero byte or the end of the packet,
                // whichever comes first. Each byte is mapped straight to a char.
                for (int I = 2; I < Dados.Length; I++)
                {
                    if (Dados[I] == 0)
                        break;

                    Texto.Append((char)Dados[I]);
                }

                Valor = Texto.ToString();

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'EnviarConfiguracao' para formatar os dados que serão enviados ao REP
        /// </summary>
        /// <param name="Parametro">Indica qual parâmetro a ser enviado</param>
        /// <param name="Valor">Valor a ser enviado</param>
        /// <param name="Dados">Variável byte array que será usada para o envio da solicitação ao REP</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool FormatarDadosEnviarConfiguracao(eParamSetConfig Parametro, string Valor, ref byte[] Dados)
        {
            try
            {
                switch (Parametro)
                {
                    case eParamSetConfig.EnderecoIP:
                    case eParamSetConfig.MascaraRede:
                    case eParamSetConfig.Roteador:
                        if (!FormatarDadosEnviarTipoIP(Valor, ref Dados, Parametro))
                            return false;
                        break;

                    case eParamSetConfig.PortaUDP:
                        if (!FormatarDadosEnviarTipoUInt16(Valor, ref Dados, Parametro))
                            return false;
                        break;

                    case eParamSetConfig.Senha:
                        if (!FormatarDadosEnviarTipoSenha(Valor, ref Dados, Parametro))
                            return false;
                        break;

                    case eParamSetConfig.InicioHorarioVerao:
                    case eParamSetConfig.FimHorarioVerao:
                    case eParamSetConfig.AjusteRelogio:
                        if (!FormatarDadosEnviarTipoDataHora(Valor, ref Dados, Parametro))
                            return false;
                        break;

                    case eParamSetConfig.TipoIdentificacao:
                        if (!FormatarDadosEnviarTipoByte(Valor, ref Dados, Parametro))
                            return false;
                        break;

                    case eParamSetConfig.Reiniciar:
                        // Restart is the command byte alone. Valor is ignored.
                        Dados = new byte[1] { (byte)eParamSetConfig.Reiniciar };
                        break;

                    // eParamSetConfig values without a case here, or numbers passed in from COM
                    // that are not defined, end up in this branch.
                    default:
                        ErrorException = new Exception(string.Format("Parâmetro de configuração não reconhecido=[{0}]", Parametro.ToString()));
                        return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'EnviarConfiguracao' para formatar os parâmetros configuráveis como IP
        /// </summary>
        /// <param name="Valor">Valor a ser enviado</param>
        /// <param name="Dados"> Variável byte array que será usada para o envio da solicitação ao REP</param>
        /// <param name="Tipo">Indica qual parâmetro a ser obtido</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool FormatarDadosEnviarTipoIP(string Valor, ref byte[] Dados, eParamSetConfig Tipo)
        {
            try
            {
                byte[] IP = new byte[1];

                if (!IPv4Valido(Valor, ref IP))
                    return false;

                // The command byte is followed by the four address bytes, for 5 bytes in total.
                Dados = new byte[5];
                Dados[0] = (byte)Tipo;
                Array.Copy(IP, 0, Dados, 1, 4);

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);
                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'EnviarConfiguracao' para formatar os parâmetros configuráveis como senha
        /// </summary>
        /// <param name="Valor">Valor a ser enviado</param>
        /// <param name="Dados"> Variável byte array que será usada para o envio da solicitação ao REP</param>
        /// <param name="Tipo">Indica qual parâmetro a ser obtido</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool FormatarDadosEnviarTipoSenha(string Valor, ref byte[] Dados, eParamSetConfig Tipo)
        {
            try
            {
                int _Senha = 0;
                // The new password must be a non-negative int. Text, a negative number or anything
                // above Int32.MaxValue is rejected before any packet is built.
                if (!VerificarCampoInt32(Tipo.ToString(), Valor, 0, Int32.MaxValue, ref _Senha))
                    return false;

                Dados = new byte[6];
                Dados[0] = (byte)Tipo;
                // Byte 1 is a byte derived from the current millisecond. It goes in clear beside
                // the scrambled password and is the value EmbaralharSenha mixes with the password,
                // so the same password produces different packets.
                Dados[1] = new cFuncoes().ByteRandomico(System.DateTime.Now.Millisecond);

                uint _Embaralhar = new cFuncoes().EmbaralharSenha(_Senha, Dados[1]);

                // The scrambled password takes 4 bytes at offset 2, in BitConverter order. The
                // packet is 6 bytes in total.
                Array.Copy(BitConverter.GetBytes(_Embaralhar), 0, Dados, 2, 4);
                
                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);
                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'EnviarConfiguracao' para formatar os parâmetros configuráveis como UInt16
        /// </summary>
        /// <param name="Valor">Valor a ser enviado</param>
        /// <param name="Dados"> Variável byte array que será usada para o envio da solicitação ao REP</param>
        /// <param name="Tipo">Indica qual parâmetro a ser obtido</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool FormatarDadosEnviarTipoUInt16(string Valor, ref byte[] Dados, eParamSetConfig Tipo)
        {
            try
            {

                UInt16 _U16 = 0;
                if (!VerificarCampoUInt16(Tipo.ToString(), Valor, 0, 65535, ref _U16))
                    return false;

                // The range check allows 0, but a UDP port of 0 is refused separately here.
                if (Tipo == eParamSetConfig.PortaUDP && _U16 == 0)
                {
                    ErrorException = new Exception(string.Format("Porta UDP inválida=[{0}]", Valor));
                    return false;
                }

                Dados = new byte[3];
                Dados[0] = (byte)Tipo;
                // The port is 2 bytes after the command byte, little-endian on the usual hosts.
                // For example, 3000 is sent as B8 0B.
                Array.Copy(BitConverter.GetBytes(_U16), 0, Dados, 1, 2);

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);
                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'EnviarConfiguracao' para formatar os parâmetros configuráveis como Byte
        /// </summary>
        /// <param name="Valor">Valor a ser enviado</param>
        /// <param name="Dados"> Variável byte array que será usada para o envio da solicitação ao REP</param>
        /// <param name="Tipo">Indica qual parâmetro a ser obtido</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool FormatarDadosEnviarTipoByte(string Valor, ref byte[] Dados, eParamSetConfig Tipo)
        {
            try
            {
                byte _Byte = 0;

                if (!VerificarCampoByte(Tipo.ToString(), Valor, 0, 255, ref _Byte))
                    return false;

                Dados = new byte[2];
                Dados[0] = (byte)Tipo;
                // The full 0-255 range is accepted, so the device decides which identification
                // types are valid.
                Dados[1] = _Byte;

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);
                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'EnviarConfiguracao' para formatar os parâmetros configuráveis como DataHora
        /// </summary>
        /// <param name="Valor">Valor a ser enviado</param>
        /// <param name="Dados"> Variável byte array que será usada para o envio da solicitação ao REP</param>
        /// <param name="Tipo">Indica qual parâmetro a ser obtido</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool FormatarDadosEnviarTipoDataHora(string Valor, ref byte[] Dados, eParamSetConfig Tipo)
        {
            try
            {
                // The input must be exactly YYYYMMDDhhmmss. The length is checked first, so every
                // Substring below is in range.
                if (Valor.Length != 14)
                {
                    ErrorException = new Exception(string.Format("Formato/tamanho de data inválido=[{0}]", Valor));
                    return false;
                }

                short _Ano = 0;
                byte _Mes = 0;
                byte _Dia = 0;
                byte _Hora = 0;
                byte _Minuto = 0;
                byte _Segundo = 0;

                if (!VerificarCampoInt16("Ano", Valor.Substring(0, 4), 2010, 2099, ref _Ano))
                    return false;

                if (!VerificarCampoByte("Mes", Valor.Substring(4, 2), 1, 12, ref _Mes))
                    return false;

                if (!VerificarCampoByte("Dia", Valor.Substring(6, 2), 1, 31, ref _Dia))
                    return false;

                if (!VerificarCampoByte("Hora", Valor.Substring(8, 2), 0, 23, ref _Hora))
                    return false;

                if (!VerificarCampoByte("Minuto", Valor.Substring(10, 2), 0, 59, ref _Minuto))
                    return false;

                // For daylight-saving start and end, the seconds are sent as 0 and the last two
                // characters are ignored. They must still be present to pass the length check.
                if (Tipo == eParamSetConfig.InicioHorarioVerao || Tipo == eParamSetConfig.FimHorarioVerao)
                    _Segundo = 0;
                else
                    if (!VerificarCampoByte("Segundo", Valor.Substring(12, 2), 0, 59, ref _Segundo))
                        return false;

                StringBuilder Data = new StringBuilder();

                Data.Append(_Dia);
                Data.Append("/");
                Data.Append(_Mes);
                Data.Append("/");
                Data.Append(_Ano);
                Data.Append(" ");
                Data.Append(_Hora);
                Data.Append(":");
                Data.Append(_Minuto);
                Data.Append(":");
                Data.Append(_Segundo);

                try
                {
                    // This catches dates the range checks allow but the calendar does not, such as
                    // 30 February.
                    new DateTime(_Ano, _Mes, _Dia, _Hora, _Minuto, _Segundo);
                }
                catch (Exception)
                {
                    ErrorException = new Exception(string.Format("Formato de data inválido=[{0}]", Data.ToString()));
                    return false;
                }

                // Packet layout: command, year (2 bytes), month, day, hour, minute, second, for 8
                // bytes in total.
                Dados = new byte[8];
                Dados[0] = (byte)Tipo;
                Array.Copy(BitConverter.GetBytes(_Ano), 0, Dados, 1, 2);
                Dados[3] = _Mes;
                Dados[4] = _Dia;
                Dados[5] = _Hora;
                Dados[6] = _Minuto;
                Dados[7] = _Segundo;

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);
                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'EnviarConfiguracao' para verificar os dados informados pelo usuário como byte
        /// </summary>
        /// <param name="Campo">Campo a ser verificado</param>
        /// <param name="Valor">Valor a ser verificado</param>
        /// <param name="Minimo"> Menor valor de byte a ser aceito na verificação</param>
        /// <param name="Maximo"> Maior valor de byte a ser aceito na verificação</param>
        /// <param name="Retorno">Variável byte caso o valor verificado seja válido</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool VerificarCampoByte(string Campo, string Valor, byte Minimo, byte Maximo, ref byte Retorno)
        {
            byte _Byte;

            if (!byte.TryParse(Valor, out _Byte))
            {
                ErrorException = new Exception(string.Format("{0} inválido=[{1}]", Campo, Valor));
                return false;
            }

            if (_Byte < Minimo || _Byte > Maximo)
            {
                ErrorException = new Exception(string.Format("Valor para {0} inválido=[{1}]. Valores válidos entre {2} e {3}.", Campo, Valor, Minimo.ToString(), Maximo.ToString()));
                return false;
            }

            Retorno = _Byte;
            return true;
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'EnviarConfiguracao' para verificar os dados informados pelo usuário como Int16
        /// </summary>
        /// <param name="Campo">Campo a ser verificado</param>
        /// <param name="Valor">Valor a ser verificado</param>
        /// <param name="Minimo"> Menor valor de byte a ser aceito na verificação</param>
        /// <param name="Maximo"> Maior valor de byte a ser aceito na verificação</param>
        /// <param name="Retorno">Variável byte caso o valor verificado seja válido</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool VerificarCampoInt16(string Campo, string Valor, short Minimo, short Maximo, ref short Retorno)
        {
            short _Short;

            if (!short.TryParse(Valor, out _Short))
            {
                ErrorException = new Exception(string.Format("{0} inválido=[{1}]", Campo, Valor));
                return false;
            }

            if (_Short < Minimo || _Short > Maximo)
            {
                ErrorException = new Exception(string.Format("Valor para {0} inválido=[{1}]. Valores válidos entre {2} e {3}.", Campo, Valor, Minimo.ToString(), Maximo.ToString()));
                return false;
            }

            Retorno = _Short;
            return true;
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'EnviarConfiguracao' para verificar os dados informados pelo usuário como UInt16
        /// </summary>
        /// <param name="Campo">Campo a ser verificado</param>
        /// <param name="Valor">Valor a ser verificado</param>
        /// <param name="Minimo"> Menor valor de byte a ser aceito na verificação</param>
        /// <param name="Maximo"> Maior valor de byte a ser aceito na verificação</param>
        /// <param name="Retorno">Variável byte caso o valor verificado seja válido</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool VerificarCampoUInt16(string Campo, string Valor, UInt16 Minimo, UInt16 Maximo, ref UInt16 Retorno)
        {
            UInt16 _Short;

            if (!UInt16.TryParse(Valor, out _Short))
            {
                ErrorException = new Exception(string.Format("{0} inválido=[{1}]", Campo, Valor));
                return false;
            }

            if (_Short < Minimo || _Short > Maximo)
            {
                ErrorException = new Exception(string.Format("Valor para {0} inválido=[{1}]. Valores válidos entre {2} e {3}.", Campo, Valor, Minimo.ToString(), Maximo.ToString()));
                return false;
            }

            Retorno = _Short;
            return true;
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'EnviarConfiguracao' para verificar os dados informados pelo usuário como Int32
        /// </summary>
        /// <param name="Campo">Campo a ser verificado</param>
        /// <param name="Valor">Valor a ser verificado</param>
        /// <param name="Minimo"> Menor valor de byte a ser aceito na verificação</param>
        /// <param name="Maximo"> Maior valor de byte a ser aceito na verificação</param>
        /// <param name="Retorno">Variável byte caso o valor verificado seja válido</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool VerificarCampoInt32(string Campo, string Valor, int Minimo, int Maximo, ref int Retorno)
        {
            int _Int;

            if (!int.TryParse(Valor, out _Int))
            {
                ErrorException = new Exception(string.Format("{0} inválido=[{1}]", Campo, Valor));
                return false;
            }

            if (_Int < Minimo || _Int > Maximo)
            {
                ErrorException = new Exception(string.Format("Valor para {0} inválido=[{1}]. Valores válidos entre {2} e {3}.", Campo, Valor, Minimo.ToString(), Maximo.ToString()));
                return false;
            }

            Retorno = _Int;
            return true;
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelos métodos públicos de módificações/solicitações para enviar os pacotes ao REP e realizar o tratamento de retorno
        /// </summary>
        /// <param name="IP">Endereço IP ou Host (SITE) do REP</param>
        /// <param name="Porta">Número da porta UDP do REP</param>
        /// <param name="Dados"> Variável byte array que será usada para o envio da solicitação ao REP</param>
        /// <param name="Senha">Senha do REP. Se não houver senha utilizar 0.</param>
        /// <param name="Valor">Variável que será utilizada caso a chamada necessite de retorno do interior do método</param>
        /// <param name="Sentido">Sentido do envio da informação deste método, se é um retorno de envio ou recebimento</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool EnviarDadosSYNC(string IP, int Porta, int Senha, byte[] Dados, ref string Valor, eSentidoDados Sentido)
        {
            try
            {
                string _IP = "";

                // The address is checked and rewritten in dotted form here, so every send goes
                // through this check whatever the public method did before.
                if (!IPv4Valido(IP, ref _IP))
                    return false;

                byte _TipoResposta = 0;
                byte[] _Resposta = new byte[1];

                if (!_sock.EmpacotarEnviarDados(_IP, Porta, Dados, Senha, ref _TipoResposta, ref _Resposta))
                    return false;

                // The reply is parsed only when the status is 0. Otherwise ErrorException already
                // explains the failure and false is returned.
                if (TratarRespostaDeStatus(_Resposta))
                {
                    switch (Sentido)
                    {
                        case eSentidoDados.Recebendo:
                            return TratarRespostaDeLeitura(_Resposta, ref Valor);

                        case eSentidoDados.LerAFD:
                            return TratarRespostaLerAFD(_Resposta, ref Valor);

                        case eSentidoDados.LerEmpregados:
                            return TratarRespostaLerEmpregados(_Resposta, ref Valor);

                        case eSentidoDados.LerEmpregado_PeloCracha:
                            return TratarRespostaLerEmpregado_PeloCracha(_Resposta, ref Valor);

                        // Write commands (Enviando) have nothing to parse, so a success status
                        // alone makes them succeed.
                        default:
                            return true;
                    }
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'EnviarDadosSYNC' para tratar as respostas do REP
        /// </summary>
        /// <param name="Pacote">Pacote de resposta do REP</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool TratarRespostaDeStatus(byte[] Pacote)
        {
            // Byte 1 of every reply is the status. 0 means success and 255 means a password
            // mismatch. Any other code is reported with its number.
            byte _Tipo = Pacote[1];

            switch (_Tipo)
            {
                case 0:
                    return true;
                case 255:
                    ErrorException = new Exception("A senha informada não confere com a senha do REP.");
                    break;
                default:
                    ErrorException = new Exception(string.Format("Erro desconhecido. Código={0}", _Tipo));
                    break;
            }

            return false;
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'EnviarDadosSYNC' para validar o endereço IP informado pelo usuário
        /// </summary>
        /// <param name="IP">Endereço IP informado pelo usuário</param>
        /// <param name="IP_AS_String">Endereço IP formado por pontos para conexão</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool IPv4Valido(string IP, ref string IP_AS_String)
        {
            try
            {
                byte[] _Address = new byte[1];

                if (!IPv4Valido(IP, ref _Address))
                    return false;

                StringBuilder _Ip = new StringBuilder();

                _Ip.Append(_Address[0]);
                _Ip.Append(".");
                _Ip.Append(_Address[1]);
                _Ip.Append(".");
                _Ip.Append(_Address[2]);
                _Ip.Append(".");
                _Ip.Append(_Address[3]);

                IP_AS_String = _Ip.ToString();

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                return false;
            }
        }

        /// <summary>
        /// (INTERNO)
        /// Método interno utilizado pelo método 'IPv4Valido' para validar o endereço IP informado pelo usuário
        /// </summary>
        /// <param name="IP">Endereço IP informado pelo usuário</param>
        /// <param name="IP_AS_Byte">Variável byte array que será retornada com o endereço IP validado no formato bytes</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool IPv4Valido(string IP, ref byte[] IP_AS_Byte)
        {
            try
            {
                // IPAddress.Parse accepts only an address literal. A host name throws and is
                // reported through the catch.
                IPAddress _IP = IPAddress.Parse(IP);

                IP_AS_Byte = _IP.GetAddressBytes();

                // Only IPv4 is accepted. An IPv6 literal parses but returns 16 bytes and is
                // rejected here.
                if (IP_AS_Byte.Length != 4)
                {
                    ErrorException = new Exception(string.Format("Endereço IP inválido=[{0}]", IP));
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                ErrorException = ex;
                _log.Adicionar(ErrorException.Message);

                return false;
            }

        }

        /// <summary>
        /// (INTERNO)
        /// Método interno para validar se houve TimeOut nas respostas do REP.
        /// </summary>
        /// <param name="UltimaData"> Data da última resposta do REP</param>
        /// <param name="TimeOut"> Quantidade de tempo de TimeOut que será validado</param>
        /// <returns>Retorna TRUE se a operação for realizada com sucesso. Caso contrário, retorna FALSE.</returns>
        private bool VerificarTimeOut(DateTime UltimaData, int TimeOut)
        {
            try
            {
                // A timeout of 0 counts as already expired.
                if (TimeOut == 0)
                    return true;

                DateTime _DataAtual = DateTime.Now;

                // True only once the current time is later than UltimaData plus TimeOut
                // milliseconds. For example, 500 ms after 10:00:00.000 expires from 10:00:00.501.
                if (_DataAtual.CompareTo(UltimaData.AddMilliseconds(TimeOut)) > 0)
                    return true;

                return false;
            }
            catch (Exception ex)
            {
                _log.Adicionar(ex.Message);

                return false;
            }
        }

        #endregion

        /// <summary>
        /// Enumerador de parâmetros de leitura de configurações do REP.
        /// </summary>
        [ComVisible(true)]
        public enum eParamGetConfig
        {
            /// <summary>
            /// These numbers are the command bytes sent to read each setting. Their numeric order
            /// is also the order in which LerConfiguracoes reads and writes them.
            /// </summary>
            EnderecoIP = 101,
            PortaUDP = 102,
            MascaraRede = 103,
            Roteador = 104,
            TipoIdentificacao = 105,
            InicioHorarioVerao = 106,
            FimHorarioVerao = 107,
            HorarioAtual = 110,
            NumeroSerie = 201,
            Empregador = 202,
            Documento = 203,
            Local = 204,
            QtdeEmpregados = 205,
            QtdeLancamentos = 206,
            InicioOperacao = 207,
            UltimoRegistro = 208,
            NsrAtual = 209,
            RegistrosLivres = 210,
            TamanhoMRP = 211,
            EspacoLivre = 212,
            MacAddress = 213,
            NumeroModelo = 214,
            NumeroFabricante = 215,
            CEI = 216,
            TipoDocumento = 217,
            StatusPapel = 218,
            NumeroSerieCompleto = 219
        }

        /// <summary>
        /// Enumerador de parâmetros de gravação do REP.
        /// </summary>
        [ComVisible(true)]
        public enum eParamSetConfig
        {
            /// <summary>
            /// These numbers are written as byte 0 of the configuration packets, so each value must
            /// match the device's command code.
            /// </summary>
            EnderecoIP = 1,
            PortaUDP = 2,
            MascaraRede = 3,
            Roteador = 4,
            TipoIdentificacao = 5,
            InicioHorarioVerao = 6,
            FimHorarioVerao = 7,
            Senha = 8,
            Reiniciar = 9,
            AjusteRelogio = 10
        }

        /// <summary>
        /// Enumerador de sentido de envio de dados do REP.
        /// </summary>
        private enum eSentidoDados
        {
            Enviando = 1,
            Recebendo = 2,
            LerAFD = 3,
            LerEmpregados = 4,
            LerEmpregado_PeloCracha = 5
        }

        /// <summary>
        /// Enumerador do tipo de documento.
        /// </summary>
        [ComVisible(true)]
        public enum eTipoDocumento
        {
            CNPJ = 1,
            CPF = 2
        }

        /// <summary>
        /// Dispose da classe.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
