/*
 * Runs each operation of REP against its own simulated device, reached over the loopback address
 * at the port that device reports. The helpers Ler, LerAFD and CadastrarEmpregado wrap calls that
 * must succeed and put ErrorException's message in the failure text. Tests that expect a refusal
 * call REP directly and check the false result and the message it leaves in ErrorException. Marcar
 * and QtdeTemplates are called on the device itself, to make punches and to count stored templates
 * outside the REP calls.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using RepGalrenix;
using Xunit;
using Dispositivo = RepSimulado.RepSimulado;

namespace Galrenix.Tests
{
    /// <summary>Each job of REP, as a caller drives it, against a new simulated device.</summary>
    public class RepTests : IDisposable
    {
        const string IP = "127.0.0.1";
        const string PIS = "012345678900";
        /// <summary>
        /// Computed once, in yyyyMMdd form, and used both as the AFD query range and as the
        /// expected DATA value of today's records.
        /// </summary>
        static readonly string Hoje = DateTime.Now.ToString("yyyyMMdd");

        /// <summary>
        /// xUnit builds a new instance of this class for each test, so each test gets a fresh
        /// device with no employees, records or changed settings.
        /// </summary>
        readonly Dispositivo _dispositivo = new Dispositivo(0);
        readonly REP _rep = new REP();
        /// <summary>
        /// The REP always talks to the port this instance's device reports.
        /// </summary>
        int Porta { get { return _dispositivo.Porta; } }

        /// <summary>
        /// xUnit calls this after each test, which shuts this test's device down.
        /// </summary>
        public void Dispose()
        {
            _dispositivo.Dispose();
        }

        /// <summary>
        /// Senha defaults to 0 and only needs to be passed after a test has changed the device
        /// password.
        /// </summary>
        string Ler(REP.eParamGetConfig Parametro, int Senha = 0)
        {
            string Valor = "";
            Assert.True(_rep.LerConfiguracao(IP, Porta, Senha, Parametro, ref Valor), _rep.ErrorException?.Message);
            return Valor;
        }

        /// <summary>
        /// With NSR set, only records after that NSR come back: passing 1 gives records 2 and 3.
        /// </summary>
        DataTable LerAFD(string De, string Ate, int NSR = 0)
        {
            DataTable Tabela = null;
            Assert.True(_rep.LerAFD(IP, Porta, 0, De, Ate, ref Tabela, NSR), _rep.ErrorException?.Message);
            return Tabela;
        }

        void CadastrarEmpregado(string Pis = PIS, string Nome = "JOSE DA SILVA", string Cracha = "1001")
        {
            Assert.True(_rep.CadastrarEmpregado(IP, Porta, 0, Pis, Nome, Cracha, true), _rep.ErrorException?.Message);
        }

        [Fact]
        public void CadastrarEmpregador_e_lido_de_volta_e_gravado_no_AFD()
        {
            // The CNPJ and CEI are sent with punctuation and the next lines show them stored as
            // digits only.
            Assert.True(_rep.CadastrarEmpregador(IP, Porta, 0, REP.eTipoDocumento.CNPJ, "12.345.678/0001-90", "12.345.67890/12", "Empresa Exemplo Ltda", "Rua A, 100"));

            Assert.Equal("Empresa Exemplo Ltda", Ler(REP.eParamGetConfig.Empregador));
            Assert.Equal("12345678000190", Ler(REP.eParamGetConfig.Documento));
            Assert.Equal("123456789012", Ler(REP.eParamGetConfig.CEI));
            Assert.Equal("Rua A, 100", Ler(REP.eParamGetConfig.Local));
            Assert.Equal("1", Ler(REP.eParamGetConfig.TipoDocumento));

            // Registering the employer adds exactly one AFD record, of type 2.
            DataRow Linha = LerAFD(Hoje, Hoje).Rows.Cast<DataRow>().Single();
            Assert.Equal("2", Linha["TIPO"]);
            Assert.Equal(Hoje, Linha["DATA"]);
            // DADOS is the document type, 14-digit document, 12-digit CEI, name padded to 150 and
            // place padded to 100, for 1+14+12+150+100 = 277 characters.
            Assert.Equal("1" + "12345678000190" + "123456789012" + "Empresa Exemplo Ltda".PadRight(150) + "Rua A, 100".PadRight(100), Linha["DADOS"]);
        }

        [Fact]
        public void CadastrarEmpregado_e_ExcluirEmpregado_aparecem_na_lista_e_no_AFD()
        {
            CadastrarEmpregado();
            // Registering the same PIS again replaces the name instead of adding a second
            // employee.
            CadastrarEmpregado(Nome: "JOSE DA SILVA SAURO");

            DataTable Empregados = null;
            Assert.True(_rep.LerEmpregados(IP, Porta, 0, ref Empregados));
            DataRow Empregado = Empregados.Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { PIS, "JOSE DA SILVA SAURO", "1001", "1" }, Empregado.ItemArray);

            Assert.True(_rep.ExcluirEmpregado(IP, Porta, 0, PIS));
            Assert.True(_rep.LerEmpregados(IP, Porta, 0, ref Empregados));
            Assert.Empty(Empregados.Rows);

            // Each entry is the record type plus the first 13 characters of DADOS, one operation
            // letter and the 12-digit PIS. The three letters follow, in order, the first
            // registration, the re-registration and the deletion.
            var Operacoes = LerAFD(Hoje, Hoje).Rows.Cast<DataRow>().Select(r => (string)r["TIPO"] + ((string)r["DADOS"]).Substring(0, 13));
            Assert.Equal(new[] { "5I" + PIS, "5A" + PIS, "5E" + PIS }, Operacoes);
        }

        [Fact]
        public void LerAFD_em_arquivo_lista_e_tabela_por_periodo_e_a_partir_de_um_NSR()
        {
            CadastrarEmpregado();
            // Two punches by badge 1001 become AFD records 2 and 3, after the employee record with
            // NSR 1.
            Assert.True(_dispositivo.Marcar("1001"));
            Assert.True(_dispositivo.Marcar("1001"));

            string Arquivo = Path.GetTempFileName();
            Assert.True(_rep.LerAFD(IP, Porta, 0, Hoje, Hoje, Arquivo));
            string[] Linhas = File.ReadAllLines(Arquivo);
            File.Delete(Arquivo);

            // Five lines: the header, the employee record, the two punches and the trailer.
            Assert.Equal(5, Linhas.Length);
            // Rearranges the yyyyMMdd string into ddMMyyyy, the date form used in the file.
            string Ddmmaaaa = Hoje.Substring(6, 2) + Hoje.Substring(4, 2) + Hoje.Substring(0, 4);
            Assert.StartsWith("0000000001" + "1", Linhas[0]);
            // 10 + 194 + 8 + 8 + 12 = 232 characters, with the start and end dates at offsets 204
            // to 219.
            Assert.Equal(10 + 194 + 8 + 8 + 12, Linhas[0].Length);
            Assert.Equal(Ddmmaaaa + Ddmmaaaa, Linhas[0].Substring(204, 16));
            // A nine-digit NSR of 2, record type 3, the date, a four-digit time and the PIS.
            Assert.Matches("^0000000023" + Ddmmaaaa + "[0-9]{4}" + PIS + "$", Linhas[2]);
            // Nine 9s, five nine-digit fields and a final 9; the nonzero fields match the two
            // punches and the one employee record.
            Assert.Equal("999999999" + "000000000" + "000000002" + "000000000" + "000000001" + "9", Linhas[4]);

            string Lista = null;
            // NSR 2 leaves only record 3, whose fields are joined with "#" and whose date is in
            // yyyyMMdd form, unlike the file.
            Assert.True(_rep.LerAFD_ViaLista(IP, Porta, 0, Hoje, Hoje, ref Lista, 2, "#", "\n"));
            string[] Registros = Lista.Split('\n');
            Assert.Single(Registros);
            Assert.Matches("^000000003#3#" + Hoje + "#[0-9]{4}#" + PIS + "$", Registros[0]);

            Assert.Equal(new[] { "000000002", "000000003" }, LerAFD(Hoje, Hoje, 1).Rows.Cast<DataRow>().Select(r => (string)r["NSR"]));
            // A period that ends yesterday gives an empty table, not null.
            Assert.Empty(LerAFD("20100101", DateTime.Now.AddDays(-1).ToString("yyyyMMdd")).Rows);
        }

        [Fact]
        public void LerEmpregados_em_arquivo_com_e_sem_cabecalho_e_em_lista()
        {
            CadastrarEmpregado();
            // An 11-digit PIS is stored left-padded with a zero to 12 digits.
            CadastrarEmpregado("98765432100", "MARIA", "2002");

            string Arquivo = Path.GetTempFileName();
            Assert.True(_rep.LerEmpregados(IP, Porta, 0, Arquivo, true));
            // With the header on, the first line is the employee count, then one line per employee
            // with fields split by ";".
            Assert.Equal(new[] { "2", PIS + ";JOSE DA SILVA;1001;1", "098765432100;MARIA;2002;1" }, File.ReadAllLines(Arquivo));
            Assert.True(_rep.LerEmpregados(IP, Porta, 0, Arquivo, false));
            Assert.Equal(2, File.ReadAllLines(Arquivo).Length);
            File.Delete(Arquivo);

            string Lista = null;
            // An empty record separator gives records joined by "|".
            Assert.True(_rep.LerEmpregados_ViaLista(IP, Porta, 0, ref Lista, ",", ""));
            Assert.Equal(PIS + ",JOSE DA SILVA,1001,1|098765432100,MARIA,2002,1", Lista);
        }

        [Fact]
        public void EnviarConfiguracao_muda_o_que_LerConfiguracao_le()
        {
            void Enviar(REP.eParamSetConfig Parametro, string Valor, int Senha = 0)
            {
                Assert.True(_rep.EnviarConfiguracao(IP, Porta, Senha, Parametro, Valor), _rep.ErrorException?.Message);
            }

            Enviar(REP.eParamSetConfig.EnderecoIP, "10.0.0.5");
            Enviar(REP.eParamSetConfig.PortaUDP, "3000");
            Enviar(REP.eParamSetConfig.MascaraRede, "255.255.0.0");
            Enviar(REP.eParamSetConfig.Roteador, "10.0.0.1");
            Enviar(REP.eParamSetConfig.TipoIdentificacao, "2");
            // The seconds are not kept: this value is read back with its seconds as 00.
            Enviar(REP.eParamSetConfig.InicioHorarioVerao, "20301020123059");
            Enviar(REP.eParamSetConfig.FimHorarioVerao, "20310215000000");
            // The restart sits between the settings and the reads, and the values sent before it
            // still read back unchanged.
            Enviar(REP.eParamSetConfig.Reiniciar, "");
            Enviar(REP.eParamSetConfig.AjusteRelogio, "20350102030405");

            Assert.Equal("10.0.0.5", Ler(REP.eParamGetConfig.EnderecoIP));
            Assert.Equal("3000", Ler(REP.eParamGetConfig.PortaUDP));
            Assert.Equal("255.255.0.0", Ler(REP.eParamGetConfig.MascaraRede));
            Assert.Equal("10.0.0.1", Ler(REP.eParamGetConfig.Roteador));
            Assert.Equal("2", Ler(REP.eParamGetConfig.TipoIdentificacao));
            Assert.Equal("20301020123000", Ler(REP.eParamGetConfig.InicioHorarioVerao));
            Assert.Equal("20310215000000", Ler(REP.eParamGetConfig.FimHorarioVerao));
            // Only the part up to the minute is checked, since the clock may have moved on by the
            // time it is read.
            Assert.StartsWith("203501020304", Ler(REP.eParamGetConfig.HorarioAtual));
            // Of all these settings, only the clock adjustment adds an AFD record: type 4, with
            // the new time as ddMMyyyyHHmm.
            DataRow Ajuste = LerAFD(Hoje, Hoje).Rows.Cast<DataRow>().Single();
            Assert.Equal("4", Ajuste["TIPO"]);
            Assert.Equal("020120350304", Ajuste["DADOS"]);

            Enviar(REP.eParamSetConfig.Senha, "4321");
            string Valor = "";
            // After the password change, a read with password 0 fails and a read with 4321
            // succeeds.
            Assert.False(_rep.LerConfiguracao(IP, Porta, 0, REP.eParamGetConfig.PortaUDP, ref Valor));
            Assert.Equal("A senha informada não confere com a senha do REP.", _rep.ErrorException.Message);
            Assert.Equal("3000", Ler(REP.eParamGetConfig.PortaUDP, 4321));
        }

        [Fact]
        public void LerConfiguracoes_em_arquivo_lista_e_tabela()
        {
            // Until changed, the reported UDP port is the device's own port.
            Assert.Equal(Porta.ToString(), Ler(REP.eParamGetConfig.PortaUDP));

            int Quantidade = Enum.GetValues(typeof(REP.eParamGetConfig)).Length;
            string Arquivo = Path.GetTempFileName();
            Assert.True(_rep.LerConfiguracoes(IP, Porta, 0, Arquivo, true));
            string[] Linhas = File.ReadAllLines(Arquivo);
            File.Delete(Arquivo);
            Assert.Equal("3", Linhas[0]);
            // One line per eParamGetConfig member plus the first line.
            Assert.Equal(Quantidade + 1, Linhas.Length);
            Assert.Contains("EnderecoIP;127.0.0.1", Linhas);
            // The serial number ends in the device's port, padded to six digits.
            Assert.Contains("NumeroSerieCompleto;00001000010" + Porta.ToString().PadLeft(6, '0'), Linhas);

            string Lista = null;
            Assert.True(_rep.LerConfiguracoes_ViaLista(IP, Porta, 0, ref Lista, "=", "\n"));
            // The list has the same entries in the same order as the file, with "=" in place of
            // ";". HorarioAtual is left out because the clock moves between the two reads.
            Assert.Equal(Linhas.Skip(1).Select(l => l.Replace(";", "=")).Where(l => !l.StartsWith("HorarioAtual")),
                Lista.Split('\n').Where(l => !l.StartsWith("HorarioAtual")));

            DataTable Tabela = null;
            Assert.True(_rep.LerConfiguracoes(IP, Porta, 0, ref Tabela));
            Assert.Equal(Quantidade, Tabela.Rows.Count);
            Assert.Equal("1", Tabela.Select("Parametro = 'TipoIdentificacao'")[0]["Valor"]);
        }

        [Fact]
        public void LerEmpregado_PeloCracha_da_o_PIS_ou_vazio()
        {
            CadastrarEmpregado();
            // Preset to "x" to show that both calls overwrite it. An unknown badge still returns
            // true and leaves an empty string.
            string Pis = "x";
            Assert.True(_rep.LerEmpregado_PeloCracha(IP, Porta, 0, "1001", ref Pis));
            Assert.Equal(PIS, Pis);
            Assert.True(_rep.LerEmpregado_PeloCracha(IP, Porta, 0, "9999", ref Pis));
            Assert.Equal("", Pis);
        }

        [Fact]
        public void CadastrarBiometria_e_ExcluirBiometriasEmpregado()
        {
            // 512 bytes counting 0 to 255 twice.
            byte[] Template = Enumerable.Range(0, 512).Select(i => (byte)i).ToArray();
            // A template for a PIS not yet registered is refused with code 1.
            Assert.False(_rep.CadastrarBiometria(IP, Porta, 0, PIS, Template));
            Assert.Equal("Erro desconhecido. Código=1", _rep.ErrorException.Message);

            CadastrarEmpregado();
            Assert.True(_rep.CadastrarBiometria(IP, Porta, 0, PIS, Template));
            Assert.True(_rep.CadastrarBiometria(IP, Porta, 0, PIS, Template));
            // The same template sent twice is stored twice.
            Assert.Equal(2, _dispositivo.QtdeTemplates(long.Parse(PIS)));

            Assert.True(_rep.ExcluirBiometriasEmpregado(IP, Porta, 0, PIS));
            Assert.Equal(0, _dispositivo.QtdeTemplates(long.Parse(PIS)));
        }

        [Fact]
        public void Enderecos_invalidos_e_dispositivo_sem_resposta_falham_com_a_mensagem()
        {
            // A host name is not resolved: the address must be in dotted numeric form.
            Assert.False(_rep.CadastrarEmpregado("localhost", Porta, 0, PIS, "A", "1", false));
            Assert.IsType<FormatException>(_rep.ErrorException);
            Assert.False(_rep.ExcluirEmpregado("::1", Porta, 0, PIS));
            Assert.Equal("Endereço IP inválido=[::1]", _rep.ErrorException.Message);

            // This device's port is read and the device shut down, so nothing answers there and
            // the call ends in a timeout.
            var Desligado = new Dispositivo(0);
            int Livre = Desligado.Porta;
            Desligado.Dispose();
            Assert.False(_rep.ExcluirEmpregado(IP, Livre, 0, PIS));
            Assert.Equal("Ocorreu timeout de comunicação com 127.0.0.1:" + Livre, _rep.ErrorException.Message);
        }

        [Fact]
        public void Datas_impossiveis_e_valores_fora_da_faixa_sao_recusados_antes_do_envio()
        {
            DataTable Tabela = null;
            // An impossible day is refused before sending, and the message shows the date as
            // d/M/yyyy without zero padding.
            Assert.False(_rep.LerAFD(IP, Porta, 0, "20260230", Hoje, ref Tabela, 0));
            Assert.Equal("Formato de data inicial inválido=[30/2/2026]", _rep.ErrorException.Message);
            Assert.False(_rep.LerAFD(IP, Porta, 0, "20090101", Hoje, ref Tabela, 0));

            Assert.False(_rep.EnviarConfiguracao(IP, Porta, 0, REP.eParamSetConfig.InicioHorarioVerao, "20270431000000"));
            Assert.Equal("Formato de data inválido=[31/4/2027 0:0:0]", _rep.ErrorException.Message);
            // The clock adjustment needs all 14 digits, as sent earlier; this value has only 10.
            Assert.False(_rep.EnviarConfiguracao(IP, Porta, 0, REP.eParamSetConfig.AjusteRelogio, "2027010100"));

            Assert.False(_rep.EnviarConfiguracao(IP, Porta, 0, REP.eParamSetConfig.PortaUDP, "0"));
            Assert.Equal("Porta UDP inválida=[0]", _rep.ErrorException.Message);
            Assert.False(_rep.EnviarConfiguracao(IP, Porta, 0, REP.eParamSetConfig.Senha, "-1"));

            // None of the refused values reached the device, so its port is unchanged.
            Assert.Equal(Porta.ToString(), Ler(REP.eParamGetConfig.PortaUDP));
        }
    }
}
