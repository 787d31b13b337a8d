/*
 * Checks the data-access classes against a live database. Tests that write a table first empty it,
 * drive the cPessoas, cREP, cOperador, cConfiguracoes, cTemplates or cMapeamentoMRP methods, and
 * check the result through the class and, via Coluna, by raw SQL. Tests that need a device run a
 * simulated one on a local port and reach it through REP. The XML log tests work on files beside
 * the test assembly instead of the database. xUnit builds a new instance per test, so each test
 * gets its own connection from the constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using RepGalrenix;
using Xunit;
using Dispositivo = RepSimulado.RepSimulado;

namespace Galrenix.Tests
{
    /// <summary>
    /// The data layer on the database that stubs/iniciar-banco.sh starts (GALRENIX_BD names
    /// another). The tests share its tables, so they run one at a time.
    /// </summary>
    [Collection("Banco")]
    public class BancoTests
    {
        /// <summary>
        /// Connection shared by every step of one test and by the class instances it creates.
        /// </summary>
        readonly cBD _bd;

        public BancoTests()
        {
            // GALRENIX_BD, when set, replaces the default local connection string; Conectar runs
            // before any test issues a query.
            _bd = new cBD(Environment.GetEnvironmentVariable("GALRENIX_BD")
                ?? "Host=127.0.0.1;Port=5433;Username=galrenix;Password=galrenix;Database=galrenix");
            _bd.Conectar();
        }

        /// <summary>
        /// Returns the first column of every row of Sql as strings, so a check can see what is
        /// stored without going through the class under test.
        /// </summary>
        string[] Coluna(string Sql)
        {
            return _bd.LerDados(Sql).Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToArray();
        }

        /// <summary>
        /// Builds a person with UsaBiometria true and default Nome and Cracha, so each test varies
        /// only the field it checks.
        /// </summary>
        static tbPessoas Pessoa(string PIS, string Nome = "JOSE", string Cracha = "1001")
        {
            return new tbPessoas { PIS = PIS, Nome = Nome, Cracha = Cracha, UsaBiometria = true };
        }

        [Fact]
        public void Pessoas_incluir_alterar_buscar_e_excluir()
        {
            // An empty table makes the row counts and order checked below exact.
            _bd.ExecutarQuery("DELETE FROM Pessoas");
            cPessoas Pes = new cPessoas(_bd);

            Assert.True(Pes.IncluirPES(Pessoa("12345678900")), Pes.errMessage);
            Assert.True(Pes.Existe(Pessoa("12345678900")));
            // AlterarPES matches on PIS, so the same PIS with a new name, badge and flag updates
            // the row inserted above.
            Assert.True(Pes.AlterarPES(new tbPessoas { PIS = "12345678900", Nome = "JOSE DA SILVA", Cracha = "2002", UsaBiometria = false }));
            // A raw insert with an 8-digit PIS and an empty badge shows how rows written outside
            // cPessoas read back.
            _bd.ExecutarQuery("INSERT INTO Pessoas (pesPIS, pesNome, pesCracha, pesPossuiBio) VALUES ('98765432', 'ANA', '', 1)");

            DataTable Tabela = null;
            // Buscar(ref) fills a table of four columns, joined in the check below. Both PIS come
            // back padded to 12 digits, e.g. 12345678900 becomes 012345678900, and the biometrics
            // flag is text, "0" or "1".
            Assert.True(Pes.Buscar(ref Tabela), Pes.errMessage);
            Assert.Equal(typeof(string), Tabela.Columns["pesPossuiBio"].DataType);
            Assert.Equal(new[] { "000098765432;ANA;;1", "012345678900;JOSE DA SILVA;2002;0" },
                Tabela.Rows.Cast<DataRow>().Select(r => string.Join(";", r.ItemArray)).OrderBy(s => s));

            // The overload without arguments fills ListaPES instead: the flag becomes a bool, and
            // the expected order matches the order the rows were written, not PIS order.
            Assert.True(Pes.Buscar());
            Assert.Equal(new[] { "012345678900 JOSE DA SILVA 2002 False", "000098765432 ANA  True" },
                Pes.ListaPES.Select(p => p.PIS + " " + p.Nome + " " + p.Cracha + " " + p.UsaBiometria));
            // The padding is in the stored values themselves, as the raw SELECT shows.
            Assert.Equal(new[] { "000098765432", "012345678900" }, Coluna("SELECT pesPIS FROM Pessoas ORDER BY pesPIS"));

            Assert.True(Pes.ExcluirPES(Pessoa("12345678900")));
            Assert.False(Pes.Existe(Pessoa("12345678900")));
            // A successful run leaves errMessage empty.
            Assert.Equal("", Pes.errMessage);
        }

        [Fact]
        public void Pessoas_cracha_em_uso_e_dados_validos()
        {
            _bd.ExecutarQuery("DELETE FROM Pessoas");
            cPessoas Pes = new cPessoas(_bd);
            Assert.True(Pes.IncluirPES(Pessoa("12345678900", Cracha: "1001")));

            // CrachaEmUso is true only when a different PIS holds the badge. The owner's own PIS,
            // an empty badge and an unused badge all give false. The PIS is passed in its 12-digit
            // form.
            Assert.True(Pes.CrachaEmUso("098765432100", "1001"));
            Assert.False(Pes.CrachaEmUso("012345678900", "1001"));
            Assert.False(Pes.CrachaEmUso("098765432100", ""));
            Assert.False(Pes.CrachaEmUso("098765432100", "7777"));

            // Mensagem is passed by ref and overwritten by each failing call, so each assert reads
            // the message of the call just before it.
            string Mensagem = "";
            Assert.True(Pes.DadosValidos(Pessoa("12345678900"), ref Mensagem));
            // This PIS differs from the valid one only in its last digit, yet it is rejected.
            Assert.False(Pes.DadosValidos(Pessoa("12345678901"), ref Mensagem));
            Assert.Equal("PIS inválido!", Mensagem);
            // Zero, letters and an empty name each fail with a message of their own.
            Assert.False(Pes.DadosValidos(Pessoa("0"), ref Mensagem));
            Assert.Equal("Informe um PIS válido!", Mensagem);
            Assert.False(Pes.DadosValidos(Pessoa("12345ABC"), ref Mensagem));
            Assert.Equal("Informe um PIS válido! (apenas números)", Mensagem);
            Assert.False(Pes.DadosValidos(Pessoa("12345678900", Nome: ""), ref Mensagem));
            Assert.Equal("Informe o Nome!", Mensagem);
        }

        /// <summary>
        /// Builds a REP from the ValorPadraoREP defaults, then sets Senha to "0". DadosValidos
        /// rejects an empty Senha, and the valid-data test expects this REP to pass.
        /// </summary>
        static tbREP NovoREP(cREP Reps, int Numero)
        {
            tbREP Rep = new tbREP { Numero = Numero };
            Reps.ValorPadraoREP(Rep);
            Rep.Senha = "0";
            return Rep;
        }

        [Fact]
        public void REPs_incluir_alterar_buscar_excluir_e_salvar_pelo_status()
        {
            _bd.ExecutarQuery("DELETE FROM REP");
            cREP Reps = new cREP(_bd);
            tbREP Rep = NovoREP(Reps, 1);
            // The defaults name the REP after its number and give it status NULL, which Salvar
            // below neither inserts nor updates.
            Assert.Equal("REP 1", Rep.Descricao);
            Assert.Equal(cStatus.NULL, Rep.Status);

            Assert.True(Reps.IncluirREP(Rep), Reps.errMessage);
            Assert.True(Reps.Existe(Rep));
            Rep.IP = "10.0.0.9";
            Rep.Habilitado = false;
            Assert.True(Reps.AlterarREP(Rep));
            Assert.True(Reps.IncluirREP(NovoREP(Reps, 2)));

            Assert.True(Reps.Buscar());
            Assert.Equal(new[] { "1 10.0.0.9 False 0", "2 192.168.0.1 True 0" },
                Reps.ListaREP.Select(r => r.Numero + " " + r.IP + " " + r.Habilitado + " " + r.Status));

            // Salvar acts on each entry's Status. ALTERADO updates REP 1, EXCLUIDO deletes REP 2
            // and NOVO inserts REP 3, while REP 4 (default status) and REP 5 (BANCO) write
            // nothing. The raw query therefore finds only 1 and 3.
            Reps.ListaREP[0].Descricao = "Portaria";
            Reps.ListaREP[0].Status = cStatus.ALTERADO;
            Reps.ListaREP[1].Status = cStatus.EXCLUIDO;
            tbREP Novo = NovoREP(Reps, 3);
            Novo.Status = cStatus.NOVO;
            tbREP Padrao = NovoREP(Reps, 4);
            tbREP EmDia = NovoREP(Reps, 5);
            EmDia.Status = cStatus.BANCO;
            Reps.ListaREP.AddRange(new[] { Novo, Padrao, EmDia });
            Assert.True(Reps.Salvar());
            Assert.Equal(new[] { "1 Portaria", "3 REP 3" }, Coluna("SELECT cstr(repNumero) + ' ' + repDescricao FROM REP ORDER BY repNumero"));

            // ExcluirREP removes REP 1 by its number.
            Assert.True(Reps.ExcluirREP(Rep));
            Assert.False(Reps.Existe(Rep));
        }

        [Fact]
        public void REP_dados_validos_regra_a_regra()
        {
            cREP Reps = new cREP(_bd);
            string Mensagem = "";
            // Each case breaks one field of an otherwise valid REP and gives the message
            // DadosValidos must return. Dates are yyyyMMdd and must lie from 01/01/2010 to
            // 31/12/2099, with the end after the start.
            var Casos = new List<(Action<tbREP> Mudar, string Erro)>
            {
                (r => r.Descricao = "", "Informe a descrição!"),
                (r => r.IP = "", "Informe o número IP!"),
                (r => r.Mascara = "", "Informe a Máscara!"),
                (r => r.Senha = "", "Informe a senha!"),
                (r => r.InicioHrVerao = "20091231", "O início do horário de verão não pode ser anterior a 01/01/2010!"),
                (r => r.InicioHrVerao = "21000101", "O início do horário de verão não pode ser posterior a 31/12/2099!"),
                (r => r.FimHrVerao = "20091231", "O final do horário de verão não pode ser anterior a 01/01/2010!"),
                (r => r.FimHrVerao = "21000101", "O final do horário de verão não pode ser posterior a 31/12/2099!"),
                (r => r.FimHrVerao = r.InicioHrVerao, "O final do horário de verão não pode ser anterior ou igual ao início do horário de verão!"),
            };

            Assert.True(Reps.DadosValidos(NovoREP(Reps, 1), ref Mensagem));
            foreach (var Caso in Casos)
            {
                // A fresh REP per case keeps an earlier change from triggering a different rule.
                tbREP Rep = NovoREP(Reps, 1);
                Caso.Mudar(Rep);
                Assert.False(Reps.DadosValidos(Rep, ref Mensagem));
                Assert.Equal(Caso.Erro, Mensagem);
            }
        }

        [Fact]
        public void REP_GetValorCFG_entrega_cada_configuracao_ao_dispositivo()
        {
            using (Dispositivo Disp = new Dispositivo(0))
            {
                tbREP Rep = NovoREP(new cREP(_bd), 1);
                Rep.IP = "10.1.2.3";
                Rep.Porta = 3001;
                Rep.InicioHrVerao = "20301020";
                Rep.FimHrVerao = "20310215";
                Rep.Senha = "77";
                REP Equipamento = new REP();

                // Each setting goes to the device through GetValorCFG with password 0. Senha comes
                // last, so the earlier sends still use the old password.
                foreach (var Parametro in new[] { REP.eParamSetConfig.EnderecoIP, REP.eParamSetConfig.PortaUDP, REP.eParamSetConfig.MascaraRede,
                    REP.eParamSetConfig.Roteador, REP.eParamSetConfig.InicioHorarioVerao, REP.eParamSetConfig.FimHorarioVerao,
                    REP.eParamSetConfig.AjusteRelogio, REP.eParamSetConfig.Senha })
                    Assert.True(Equipamento.EnviarConfiguracao("127.0.0.1", Disp.Porta, 0, Parametro, Rep.GetValorCFG(Parametro)), Parametro + ": " + Equipamento.ErrorException?.Message);

                var Lidos = new Dictionary<REP.eParamGetConfig, string>();
                foreach (var Parametro in new[] { REP.eParamGetConfig.EnderecoIP, REP.eParamGetConfig.PortaUDP, REP.eParamGetConfig.MascaraRede,
                    REP.eParamGetConfig.Roteador, REP.eParamGetConfig.InicioHorarioVerao, REP.eParamGetConfig.FimHorarioVerao })
                {
                    string Valor = "";
                    // Reads pass 77, the Senha value sent last in the loop above.
                    Assert.True(Equipamento.LerConfiguracao("127.0.0.1", Disp.Porta, 77, Parametro, ref Valor));
                    Lidos[Parametro] = Valor;
                }
                // The test never set the mask or the router, so they are the REP defaults. The
                // daylight-saving dates come back with 000000 as the time: 20301020 reads as
                // 20301020000000.
                Assert.Equal(new[] { "10.1.2.3", "3001", "255.255.255.0", "192.168.0.1", "20301020000000", "20310215000000" }, Lidos.Values);
            }
        }

        [Fact]
        public void Operadores_e_login()
        {
            _bd.ExecutarQuery("DELETE FROM Operador");
            cOperador Opr = new cOperador(_bd);
            tbOperador Admin = new tbOperador { Codigo = "admin", Nome = "Administrador", Senha = "123", PodeCFG = true, PodeREP = true };

            Assert.True(Opr.IncluirOPR(Admin), Opr.errMessage);
            Assert.True(Opr.Existe(Admin));
            Admin.Nome = "Adm";
            Admin.PodeREP = false;
            Assert.True(Opr.AlterarOPR(Admin));

            // Login looks the operator up by Codigo alone and fills in Nome, Senha and both
            // permissions from the stored row, here the altered values.
            tbOperador Login = new tbOperador { Codigo = "admin" };
            Assert.True(Opr.Login(Login));
            Assert.Equal(new object[] { "Adm", "123", true, false }, new object[] { Login.Nome, Login.Senha, Login.PodeCFG, Login.PodeREP });
            // An unknown code fails and sets errMessage.
            Assert.False(Opr.Login(new tbOperador { Codigo = "ninguem" }));
            Assert.Equal("Operador não existe!", Opr.errMessage);

            Assert.True(Opr.Buscar());
            Assert.Equal("Adm", Opr.ListaOPR.Single().Nome);

            string Mensagem = "";
            // An empty operator fails on the missing code.
            Assert.False(Opr.DadosValidos(new tbOperador(), ref Mensagem));
            Assert.Equal("Informe o operador!", Mensagem);

            Assert.True(Opr.ExcluirOPR(Admin));
            Assert.False(Opr.Existe(Admin));
            // With the table empty again, Buscar returns false.
            Assert.False(Opr.Buscar());
        }

        [Fact]
        public void Configuracoes_e_conversao_de_biometria_e_leitor_de_apoio()
        {
            _bd.ExecutarQuery("DELETE FROM Configuracoes");
            cConfiguracoes Cfg = new cConfiguracoes(_bd);

            tbConfigBiometria Bio = new tbConfigBiometria { Parametro = ConfigDefines.CONFIG_BIOMETRIA, Numero = 1, Descricao = "Suprema", QualCadastro = "1,2,3", QualBusca = "4,5,6" };
            tbConfigLeitorApoio Leitor = new tbConfigLeitorApoio { Parametro = ConfigDefines.CONFIG_LEITOR, Numero = 2, Descricao = "Serial", PortaSerial = 3, Configuracoes = "9600" };
            // GetValorConfiguracao packs a typed setting into one Parametro/Valor row;
            // GetBiometria and GetLeitorApoio below unpack it.
            Assert.True(Cfg.IncluirCFG(Cfg.GetValorConfiguracao(Bio)), Cfg.errMessage);
            Assert.True(Cfg.IncluirCFG(Cfg.GetValorConfiguracao(Leitor)));
            Assert.True(Cfg.IncluirCFG(new tbConfiguracoes { Parametro = ConfigDefines.VERSAO_BD, Valor = "1" }));
            Assert.True(Cfg.Existe(ConfigDefines.VERSAO_BD));
            Assert.True(Cfg.AlterarCFG(new tbConfiguracoes { Parametro = ConfigDefines.VERSAO_BD, Valor = "2" }));

            // Buscar() lists every row, here in Parametro order.
            Assert.True(Cfg.Buscar());
            Assert.Equal(new[] { "CONFIG_BIOMETRIA", "CONFIG_LEITORAPOIO", "VERSAO_BD=2" },
                Cfg.ListaCFG.Select(c => c.Parametro + (c.Parametro == ConfigDefines.VERSAO_BD ? "=" + c.Valor : "")));

            // With an argument, Buscar returns only matching parameters. CONFIG picks the two
            // CONFIG_ rows, and NADA, matching none, returns false.
            Assert.True(Cfg.Buscar("CONFIG"));
            Assert.Equal(2, Cfg.ListaCFG.Count);
            tbConfigBiometria BioLida = Cfg.GetBiometria(Cfg.ListaCFG).First();
            Assert.Equal(new object[] { 1, "Suprema", "1,2,3", "4,5,6" }, new object[] { BioLida.Numero, BioLida.Descricao, BioLida.QualCadastro, BioLida.QualBusca });
            tbConfigLeitorApoio LeitorLido = Cfg.GetLeitorApoio(Cfg.ListaCFG).Last();
            Assert.Equal(new object[] { 2, "Serial", 3, "9600" }, new object[] { LeitorLido.Numero, LeitorLido.Descricao, LeitorLido.PortaSerial, LeitorLido.Configuracoes });
            // A Valor not produced by GetValorConfiguracao gives the Descricao NÃO INFORMADO
            // rather than an error.
            Assert.Equal("NÃO INFORMADO", Cfg.GetBiometria(new tbConfiguracoes { Valor = "7" }).Descricao);

            // Deletion matches on Parametro; Valor is left empty.
            Assert.True(Cfg.ExcluirCFG(new tbConfiguracoes { Parametro = ConfigDefines.VERSAO_BD, Valor = "" }));
            Assert.False(Cfg.Existe(ConfigDefines.VERSAO_BD));
            Assert.False(Cfg.Buscar("NADA"));
        }

        [Fact]
        public void Templates_gravados_e_lidos_como_estao()
        {
            _bd.ExecutarQuery("DELETE FROM Templates");
            cTemplates Tpt = new cTemplates(_bd);
            // 512 bytes whose values wrap past 255, e.g. 37*7 = 259 becomes 3, so any change in
            // storage shows in the byte comparison.
            byte[] Template = Enumerable.Range(0, 512).Select(i => (byte)(i * 7)).ToArray();

            Assert.True(Tpt.IncluirTPT(new tbTemplates { PIS = "012345678900", Indice = 1, Template = Template, Imagem = new byte[] { 9 }, TipoBio = 1 }), Tpt.errMessage);
            // No Imagem is given here, and it reads back as null.
            Assert.True(Tpt.IncluirTPT(new tbTemplates { PIS = "012345678900", Indice = 2, Template = Template, TipoBio = 1 }));
            Assert.True(Tpt.IncluirTPT(new tbTemplates { PIS = "098765432100", Indice = 1, Template = new byte[] { 1 }, TipoBio = 1 }));

            // Counts and Buscar work per PIS, so the other person's template is left out; rows
            // come in Indice order.
            Assert.Equal(2, Tpt.QtdeTemplates("012345678900"));
            Assert.True(Tpt.Buscar("012345678900"));
            Assert.Equal(new[] { 1, 2 }, Tpt.ListaTPT.Select(t => t.Indice));
            Assert.Equal(Template, Tpt.ListaTPT[0].Template);
            Assert.Equal(new byte[] { 9 }, Tpt.ListaTPT[0].Imagem);
            Assert.Null(Tpt.ListaTPT[1].Imagem);

            // ExcluirTPT removes every template of one PIS and leaves the other person's.
            Assert.True(Tpt.ExcluirTPT("012345678900"));
            Assert.Equal(0, Tpt.QtdeTemplates("012345678900"));
            Assert.True(Tpt.Buscar());
            Assert.Equal("098765432100", Tpt.ListaTPT.Single().PIS);
        }

        [Fact]
        public void Mapeamento_do_AFD_em_faixas_por_data()
        {
            // Start of the AFD range: records made before the clock is moved carry today's date.
            string Hoje = DateTime.Now.ToString("yyyyMMdd");
            using (Dispositivo Disp = new Dispositivo(0))
            {
                REP Rep = new REP();
                int Porta = Disp.Porta;
                // The mapping expected below puts NSRs 1-3 on today and 4-6 on 20300101; the last
                // of them comes from the mark made after the first Salvar.
                Assert.True(Rep.CadastrarEmpregado("127.0.0.1", Porta, 0, "12345678900", "JOSE", "1001", false));
                Disp.Marcar("1001");
                Assert.True(Rep.EnviarConfiguracao("127.0.0.1", Porta, 0, REP.eParamSetConfig.AjusteRelogio, "20300101080000"));
                Disp.Marcar("1001");
                Disp.Marcar("1001");

                string Serie = "";
                Assert.True(Rep.LerConfiguracao("127.0.0.1", Porta, 0, REP.eParamGetConfig.NumeroSerieCompleto, ref Serie));
                // The mapping is emptied first; Buscar on a serial with no rows still returns
                // true.
                _bd.ExecutarCommand("DELETE FROM MapeamentoMRP");
                cMapeamentoMRP Map = new cMapeamentoMRP(_bd);
                Assert.True(Map.Buscar(Serie));

                DataTable Afd = null;
                Assert.True(Rep.LerAFD("127.0.0.1", Porta, 0, Hoje, "20300101", ref Afd, 0));
                Assert.True(Map.Salvar(Afd), Map.errMessage);
                Disp.Marcar("1001");
                // Starting from UltimoNSR reads only records after those already mapped. The
                // second Salvar extends the 20300101 range instead of adding a third row.
                Assert.True(Rep.LerAFD("127.0.0.1", Porta, 0, Hoje, "20300101", ref Afd, Map.UltimoNSR()));
                Assert.True(Map.Salvar(Afd), Map.errMessage);

                // A new instance reads back what was saved.
                cMapeamentoMRP Lido = new cMapeamentoMRP(_bd);
                Assert.True(Lido.Buscar(Serie));
                Assert.Equal(new[] { Hoje + " 1-3", "20300101 4-6" }, Lido.ListaMAP.Select(m => m.mapData + " " + m.mapNSRInicial + "-" + m.mapNSRFinal));
                Assert.Equal(6, Lido.UltimoNSR());
                // NSRInicial and NSRFinal give the first and last NSR inside a date range:
                // 20291231-20300101 starts at 4, and today-20301231 ends at 6. A range with no
                // records gives 0.
                Assert.Equal(4, Lido.NSRInicial("20291231", "20300101"));
                Assert.Equal(6, Lido.NSRFinal(Hoje, "20301231"));
                Assert.Equal(0, Lido.NSRInicial("20100101", "20100102"));

                // A changed mapCodigo makes the 4-6 row invalid. Buscar drops it from the list and
                // from the table, leaving only today's 1-3.
                _bd.ExecutarCommand("UPDATE MapeamentoMRP SET mapCodigo = mapCodigo + 1 WHERE mapNSRInicial = 4");
                Assert.True(Lido.Buscar(Serie));
                Assert.Equal(3, Lido.UltimoNSR());
                Assert.Single(Coluna("SELECT mapData FROM MapeamentoMRP"));
            }
        }

        [Fact]
        public void Mapeamento_salvo_por_outro_processo_continua_valido()
        {
            // The code another run computed for start 1, serial SERIE-X, date 20260101, end 5.
            _bd.ExecutarCommand("DELETE FROM MapeamentoMRP");
            // Buscar keeps this row only if mapCodigo matches what this process computes, so
            // UltimoNSR 5 shows the code stays the same across processes.
            _bd.ExecutarCommand("INSERT INTO MapeamentoMRP VALUES ('SERIE-X', '20260101', 1, 5, 296230338)");
            cMapeamentoMRP Map = new cMapeamentoMRP(_bd);
            Assert.True(Map.Buscar("SERIE-X"));
            Assert.Equal(5, Map.UltimoNSR());
        }

        [Fact]
        public void Logs_XML_por_REP_habilitado()
        {
            // Log files live beside the assembly. Files left by earlier runs for REPs 900-909 are
            // removed first.
            string Pasta = Path.GetDirectoryName(typeof(cBancoXML).Assembly.Location);
            foreach (string Arquivo in Directory.GetFiles(Pasta, "*90?.xs*").Concat(Directory.GetFiles(Pasta, "*90?.xml")))
                File.Delete(Arquivo);
            // Only REP 901 is enabled, so only it gets REP and BIO log files.
            var Reps = new List<tbREP> { new tbREP { Numero = 901, Habilitado = true }, new tbREP { Numero = 902, Habilitado = false } };
            cPessoas Pes = new cPessoas(_bd);
            cTemplates Tpt = new cTemplates(_bd);

            Pes.LogarPES(Pessoa("12345678900"), "I", Reps);
            Pes.LogarPES(Pessoa("12345678900", "JOSE DA SILVA"), "A", Reps);
            Pes.LogarPES(Pessoa("98765432100"), "E", Reps);
            Tpt.LogarBIO(Pessoa("12345678900"), Reps);
            Tpt.LogarBIO(Pessoa("12345678900"), Reps);

            Assert.True(File.Exists(Path.Combine(Pasta, "REP901.xml")));
            Assert.False(File.Exists(Path.Combine(Pasta, "REP902.xml")));
            Assert.False(File.Exists(Path.Combine(Pasta, "BIO902.xml")));
            DataTable Log = Pes.CarregarBancoXML("REP901").dataSet.Tables[0];
            Assert.Equal(new[] { "012345678900 JOSE DA SILVA A", "098765432100 JOSE E" },
                Log.Rows.Cast<DataRow>().Select(r => r["PIS"] + " " + r["Nome"] + " " + r["Acao"]));
            Assert.Equal("012345678900", Tpt.CarregarBancoXML("BIO901").dataSet.Tables[0].Rows.Cast<DataRow>().Single()["PIS"]);
        }

        [Fact]
        public void Log_XML_ilegivel_fica_e_gravacao_que_falhou_e_repetida()
        {
            // A log file that is not valid XML is left exactly as it was rather than overwritten.
            string Arquivo = Path.Combine(Path.GetDirectoryName(typeof(cBancoXML).Assembly.Location), "BIO903.xml");
            File.WriteAllText(Arquivo, "<BIO903>");
            cTemplates Tpt = new cTemplates(_bd);
            Tpt.LogarBIO(Pessoa("12345678900"), new List<tbREP> { new tbREP { Numero = 903, Habilitado = true } });
            Assert.Equal("<BIO903>", File.ReadAllText(Arquivo));

            // After the delete, CarregarBancoXML has to recreate the file, since the FileMode.Open
            // below needs it.
            File.Delete(Arquivo);
            cBancoXML Log = Tpt.CarregarBancoXML("BIO903");
            // The exclusive open makes the write caused by the new row fail. The failure shows up
            // later, so the test polls ErrorException for up to 5 s (100 × 50 ms).
            using (new FileStream(Arquivo, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                Log.CriarNovaLinha()["PIS"] = "012345678900";
                for (int i = 0; i < 100 && Log.ErrorException == null; i++)
                    System.Threading.Thread.Sleep(50);
                Assert.IsType<IOException>(Log.ErrorException);
            }
            // Once the handle closes, the failed write is repeated, and the file ends up holding
            // the PIS.
            for (int i = 0; i < 100 && !File.ReadAllText(Arquivo).Contains("012345678900"); i++)
                System.Threading.Thread.Sleep(50);
            Assert.Equal("012345678900", Tpt.CarregarBancoXML("BIO903").dataSet.Tables[0].Rows.Cast<DataRow>().Single()["PIS"]);
        }

        [Fact]
        public void ExecutarQuery_de_varios_comandos_aplica_todos_ou_nenhum()
        {
            _bd.ExecutarQuery("DELETE FROM Configuracoes");
            // An array of commands runs as one unit.
            _bd.ExecutarQuery(new[] { "INSERT INTO Configuracoes VALUES ('A', '1')", "INSERT INTO Configuracoes VALUES ('B', '2')" });
            // The second insert repeats key A, so the whole batch fails and C is not kept either.
            Assert.ThrowsAny<Exception>(() => _bd.ExecutarQuery(new[] { "INSERT INTO Configuracoes VALUES ('C', '3')", "INSERT INTO Configuracoes VALUES ('A', '9')" }));

            // The connection still works after the failed batch, and A keeps its first value.
            _bd.ExecutarQuery("UPDATE Configuracoes SET cfgValor = 'x' WHERE cfgParametro = 'B'");
            Assert.Equal(new[] { "A=1", "B=x" }, Coluna("SELECT cfgParametro + '=' + cfgValor FROM Configuracoes ORDER BY cfgParametro"));
        }
    }
}
