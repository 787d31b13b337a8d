// Example caller of both libraries: imports an employees file into a REP with cImportar, reads
// the REP's employees and today's AFD with REP and, given a database, stores the employees with
// cPessoas and lists them from there.
// Usage: dotnet run --project examples/Exemplo -- [IP] [Porta] [ConnectionString] [ArquivoEmpregados]
using System;
using System.Data;
using System.IO;
using Galrenix;
using RepGalrenix;

namespace Exemplo
{
    /// <summary>
    /// Prints every log message to the console. The Stack argument is never shown, and only the
    /// overload taking eTipoMsg prints the message type.
    /// </summary>
    class LogConsole : ILog
    {
        public void Adicionar(string Mensagem) { Console.WriteLine("LOG: " + Mensagem); }
        public void Adicionar(string Mensagem, eTipoMsg Tipo) { Console.WriteLine(Tipo + ": " + Mensagem); }
        public void Adicionar(int Codigo, string Mensagem, int Stack) { Console.WriteLine("LOG " + Codigo + ": " + Mensagem); }
        public void Adicionar(string Mensagem, int Stack) { Console.WriteLine("LOG: " + Mensagem); }
    }

    static class Program
    {
        static int Main(string[] args)
        {
            string IP = args.Length > 0 ? args[0] : "127.0.0.1";
            // A port argument that is not a number makes int.Parse throw before anything else
            // runs.
            int Porta = args.Length > 1 ? int.Parse(args[1]) : 19001;
            string Conexao = args.Length > 2 ? args[2] : "";
            string Arquivo = args.Length > 3 ? args[3] : Path.Combine(Path.GetTempPath(), "empregados.txt");

            // The sample file is written only when no file path argument is given. It is written
            // in Latin-1: a "2" line, then two records of five ';'-separated fields.
            if (args.Length <= 3)
                File.WriteAllLines(Arquivo, new[] { "2", "1;12345678900;JOSE DA SILVA;1001;1", "1;98765432100;MARIA SOUZA;1002;0" }, System.Text.Encoding.Latin1);

            int errNumber = 0;
            string errDescription = "";
            // cImportar fills errNumber and errDescription through ref, and its boolean result
            // decides whether the program goes on.
            bool Importou = new cImportar(new LogConsole()).Arquivo(Arquivo, IP, Porta, 0, ref errNumber, ref errDescription);
            Console.WriteLine("Importação: errNumber={0} errDescription={1}", errNumber, errDescription);
            if (!Importou)
                return 1;

            REP Rep = new REP();
            DataTable Empregados = null;
            // The table comes back through ref. On failure the reason is read from
            // Rep.ErrorException, and the program exits with 1, its code for every failure.
            if (!Rep.LerEmpregados(IP, Porta, 0, ref Empregados))
            {
                Console.WriteLine("LerEmpregados: " + Rep.ErrorException.Message);
                return 1;
            }
            Console.WriteLine("Empregados no REP:");
            foreach (DataRow Linha in Empregados.Rows)
                Console.WriteLine("  {0} {1} crachá {2} biometria {3}", Linha["PIS"], Linha["Nome"], Linha["Cracha"], Linha["Biometria"]);

            // The same AAAAMMDD date is the start and end of the period, so only records dated
            // today are asked for.
            string Hoje = DateTime.Now.ToString("yyyyMMdd");
            string AFD = null;
            // The separators ';' and "\n" make the list one record per line, which the Split below
            // relies on. TrimEnd drops any trailing whitespace left on a line.
            if (!Rep.LerAFD_ViaLista(IP, Porta, 0, Hoje, Hoje, ref AFD, 0, ";", "\n"))
            {
                Console.WriteLine("LerAFD: " + Rep.ErrorException.Message);
                return 1;
            }
            Console.WriteLine("AFD de hoje (NSR;TIPO;DATA;HORA;DADOS):");
            foreach (string Registro in AFD.Split('\n'))
                Console.WriteLine("  " + Registro.TrimEnd());

            // Without a connection string the database part is skipped and the program ends with
            // 0.
            if (Conexao == "")
                return 0;

            cBD Banco = new cBD(Conexao);
            Banco.Conectar();
            cPessoas Pessoas = new cPessoas(Banco);
            foreach (DataRow Linha in Empregados.Rows)
            {
                // The Biometria column holding "1" maps to true, and any other value maps to
                // false. The casts throw if a column holds DBNull.
                tbPessoas Pessoa = new tbPessoas { PIS = (string)Linha["PIS"], Nome = (string)Linha["Nome"], Cracha = (string)Linha["Cracha"], UsaBiometria = (string)Linha["Biometria"] == "1" };
                // For each person, Existe picks between AlterarPES and IncluirPES. A false from
                // either stops the loop, prints errMessage and exits with 1, so the people before
                // it remain stored.
                if (!(Pessoas.Existe(Pessoa) ? Pessoas.AlterarPES(Pessoa) : Pessoas.IncluirPES(Pessoa)))
                {
                    Console.WriteLine("cPessoas: " + Pessoas.errMessage);
                    return 1;
                }
            }

            // Buscar is called before ListaPES is read below.
            Pessoas.Buscar();
            Console.WriteLine("Empregados no banco:");
            foreach (tbPessoas Pessoa in Pessoas.ListaPES)
                Console.WriteLine("  {0} {1} crachá {2}", Pessoa.PIS, Pessoa.Nome, Pessoa.Cracha);
            Banco.Desconectar();
            return 0;
        }
    }
}
