// STAND-IN: console host of the simulated REP device (see RepSimulado.cs).
// Usage: dotnet run --project stubs/RepSimulado -- <UDP port> [password]
// Each badge typed on standard input is a punch by the employee holding it.
using System;

namespace RepSimulado
{
    static class Program
    {
        static int Main(string[] args)
        {
            int porta = args.Length > 0 ? int.Parse(args[0]) : 19001;
            int senha = args.Length > 1 ? int.Parse(args[1]) : 0;

            using (var rep = new RepSimulado(porta, senha))
            {
                Console.WriteLine("REP simulado em 127.0.0.1:{0}. Digite um crachá para marcar o ponto.", rep.Porta);
                string cracha;
                while ((cracha = Console.ReadLine()) != null)
                {
                    if (cracha.Trim() == "")
                        continue;
                    Console.WriteLine(rep.Marcar(cracha.Trim()) ? "Marcação registrada: {0}" : "Crachá desconhecido: {0}", cracha.Trim());
                }
            }
            return 0;
        }
    }
}
