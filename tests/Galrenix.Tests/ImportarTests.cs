/*
 * Runs cImportar.Arquivo on import files written to temporary files, against a simulated device,
 * then reads the device back through REP to check the effect. The first line of each file names
 * its type (1 employer, 2 employees, 3 settings, 4 biometrics), and the lines after it are
 * semicolon-separated actions. Failures are checked through the ref error code and description,
 * and warnings through the collecting ILog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using RepGalrenix;
using Xunit;
using Dispositivo = RepSimulado.RepSimulado;

namespace Galrenix.Tests
{
    /// <summary>cImportar.Arquivo with import files of each type, sent to a simulated device.</summary>
    public class ImportarTests : IDisposable
    {
        const string IP = "127.0.0.1";

        /// <summary>
        /// Keeps every message, prefixed with its type or code, so tests can assert on the exact
        /// text.
        /// </summary>
        class Log : ILog
        {
            public List<string> Mensagens = new List<string>();
            public void Adicionar(string Mensagem) { Mensagens.Add(Mensagem); }
            public void Adicionar(string Mensagem, eTipoMsg Tipo) { Mensagens.Add(Tipo + ": " + Mensagem); }
            public void Adicionar(int Codigo, string Mensagem, int Stack) { Mensagens.Add(Codigo + ": " + Mensagem); }
            public void Adicionar(string Mensagem, int Stack) { Mensagens.Add(Mensagem); }
        }

        /// <summary>
        /// xUnit builds an instance per test, so each test has its own device and temporary files,
        /// released in Dispose.
        /// </summary>
        readonly Dispositivo _dispositivo = new Dispositivo(0);
        readonly Log _log = new Log();
        readonly List<string> _arquivos = new List<string>();
        /// <summary>
        /// Error code and description from the last import.
        /// </summary>
        int _erro;
        string _descricao;

        public void Dispose()
        {
            _dispositivo.Dispose();
            _arquivos.ForEach(File.Delete);
        }

        /// <summary>
        /// Writes the lines as Latin-1 to a new temporary file that Dispose deletes. With no lines
        /// it gives an empty file for LerConfiguracoes to fill.
        /// </summary>
        string Arquivo(params string[] Linhas)
        {
            string Nome = Path.GetTempFileName();
            File.WriteAllLines(Nome, Linhas, Encoding.Latin1);
            _arquivos.Add(Nome);
            return Nome;
        }

        /// <summary>
        /// Imports with password 0 into _dispositivo unless another device is given; the file's own
        /// first line picks the type.
        /// </summary>
        bool Importar(string Nome, Dispositivo Destino = null)
        {
            return new cImportar(_log).Arquivo(Nome, IP, (Destino ?? _dispositivo).Porta, 0, ref _erro, ref _descricao);
        }

        /// <summary>
        /// Lists the device's employees as PIS;Nome, with PIS in the 12-digit form the device
        /// returns.
        /// </summary>
        string[] Empregados()
        {
            DataTable Tabela = null;
            Assert.True(new REP().LerEmpregados(IP, _dispositivo.Porta, 0, ref Tabela));
            return Tabela.Rows.Cast<DataRow>().Select(r => r["PIS"] + ";" + r["Nome"]).ToArray();
        }

        string Ler(REP.eParamGetConfig Parametro, Dispositivo Origem = null)
        {
            string Valor = "";
            Assert.True(new REP().LerConfiguracao(IP, (Origem ?? _dispositivo).Porta, 0, Parametro, ref Valor));
            return Valor;
        }

        [Fact]
        public void Arquivo_de_empregador()
        {
            // Action 1 sets the employer. The CNPJ punctuation is stripped: 12.345.678/0001-90
            // becomes 12345678000190.
            Assert.True(Importar(Arquivo("1", "1;1;12.345.678/0001-90;0;Construtora São João;Av. Brasil, 1")), _descricao);
            Assert.Equal(0, _erro);
            Assert.Equal("Construtora São João", Ler(REP.eParamGetConfig.Empregador));
            Assert.Equal("12345678000190", Ler(REP.eParamGetConfig.Documento));
        }

        [Fact]
        public void Arquivo_de_empregados_inclui_e_exclui()
        {
            // Action 1 adds and action 2 removes by PIS, so JOSE, added and then removed, is gone.
            Assert.True(Importar(Arquivo("2", "1;12345678900;JOSE;1001;1", "1;98765432100;MARIA;1002;0", "2;12345678900")), _descricao);
            Assert.Equal(new[] { "098765432100;MARIA" }, Empregados());
        }

        [Fact]
        public void Arquivo_de_configuracoes_lido_de_um_REP_vai_para_outro()
        {
            REP Rep = new REP();
            using (var Origem = new Dispositivo(0))
            {
                Assert.True(Rep.EnviarConfiguracao(IP, Origem.Porta, 0, REP.eParamSetConfig.TipoIdentificacao, "2"));
                Assert.True(Rep.EnviarConfiguracao(IP, Origem.Porta, 0, REP.eParamSetConfig.InicioHorarioVerao, "20301020000000"));
                string Nome = Arquivo();
                // Dumps the source device's settings into the empty temporary file.
                Assert.True(Rep.LerConfiguracoes(IP, Origem.Porta, 0, Nome, true));

                Assert.True(Importar(Nome), _descricao);
                Assert.Equal("2", Ler(REP.eParamGetConfig.TipoIdentificacao));
                Assert.Equal("20301020000000", Ler(REP.eParamGetConfig.InicioHorarioVerao));
                // PortaUDP is copied too, yet reads still reach the target on its own port.
                Assert.Equal(Origem.Porta.ToString(), Ler(REP.eParamGetConfig.PortaUDP));
            }
            // Parameters in the file that the target rejects are logged with code 2, and the
            // import still succeeds.
            Assert.Contains("2: Parametro [HorarioAtual] invalido", _log.Mensagens);
            Assert.Contains("2: Parametro [NumeroSerie] invalido", _log.Mensagens);
        }

        [Fact]
        public void Arquivo_de_biometrias()
        {
            Assert.True(Importar(Arquivo("2", "1;12345678900;JOSE;1001;1")));
            // Each action 1 line adds one template list; a trailing comma is accepted.
            Assert.True(Importar(Arquivo("4", "1;12345678900;1,2,3,", "1;12345678900;4,5,6")), _descricao);
            Assert.Equal(2, _dispositivo.QtdeTemplates(12345678900));

            // Action 2 removes every template of the PIS, whether the third field is 0 or empty.
            Assert.True(Importar(Arquivo("4", "2;12345678900;0")), _descricao);
            Assert.Equal(0, _dispositivo.QtdeTemplates(12345678900));
            Assert.True(Importar(Arquivo("4", "1;12345678900;1,2")));
            Assert.True(Importar(Arquivo("4", "2;12345678900;")), _descricao);
            Assert.Equal(0, _dispositivo.QtdeTemplates(12345678900));
        }

        [Fact]
        public void Tipo_pedido_diferente_do_arquivo_e_recusado()
        {
            string Nome = Arquivo("2", "1;12345678900;JOSE;1001;1");
            // The explicit Empregador type does not match the file's type 2, which gives code 29
            // and imports nothing.
            Assert.False(new cImportar(_log).Arquivo(cImportar.eTipoArquivo.Empregador, Nome, IP, _dispositivo.Porta, 0, ref _erro, ref _descricao));
            Assert.Equal(29, _erro);
            Assert.Empty(Empregados());
        }

        [Fact]
        public void Arquivos_ausentes_desconhecidos_ou_mal_formados_sao_recusados()
        {
            // Each bad file stops with its own code: missing 5, unknown type 8, too few fields 6,
            // employer action 2 gives 7, a setting with no value 19, a template list holding 300
            // gives 28. None of them reaches the device.
            Assert.False(Importar("/nao/existe.txt"));
            Assert.Equal(5, _erro);

            Assert.False(Importar(Arquivo("9", "x")));
            Assert.Equal(8, _erro);

            Assert.False(Importar(Arquivo("2", "1;12345678900;JOSE")));
            Assert.Equal(6, _erro);
            Assert.StartsWith("Número de parâmetros incorreto para Inclusão", _descricao);

            Assert.False(Importar(Arquivo("1", "2;1;12345678000190;0;Empresa;Local")));
            Assert.Equal(7, _erro);

            Assert.False(Importar(Arquivo("3", "EnderecoIP")));
            Assert.Equal(19, _erro);

            Assert.False(Importar(Arquivo("4", "1;12345678900;1,300")));
            Assert.Equal(28, _erro);

            Assert.Empty(Empregados());
        }

        [Fact]
        public void Recusa_aceita_pelo_cTratarErro_vira_aviso_e_outra_para_a_importacao()
        {
            Assert.True(Importar(Arquivo("2", "1;12345678900;JOSE;1001;1")));
            // The device refuses templates for a PIS never registered on it. cTratarErro turns
            // that into a logged warning, and the next line still runs.
            Assert.True(Importar(Arquivo("4", "1;98765432100;1,2", "1;12345678900;3,4")), _descricao);
            Assert.Equal("AVISO: AVISO=[Erro desconhecido. Código=1], PIS=[98765432100]", _log.Mensagens.Single());
            Assert.Equal(1, _dispositivo.QtdeTemplates(12345678900));

            // Removing 22222222222, never registered, stops the import with code 12. ANA, on the
            // line before, stays, and RUI, on the line after, is not added.
            Assert.False(Importar(Arquivo("2", "1;11111111111;ANA;1003;0", "2;22222222222", "1;33333333333;RUI;1004;0")));
            Assert.Equal(12, _erro);
            Assert.Equal(new[] { "012345678900;JOSE", "011111111111;ANA" }, Empregados());
        }
    }
}
