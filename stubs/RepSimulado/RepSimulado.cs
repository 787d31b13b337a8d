// STAND-IN: a simulated REP time clock (Registrador Eletrônico de Ponto), not the device.
// It answers REP's UDP packets on 127.0.0.1 and keeps its state in memory only; it was written
// from what RepGalrenix's REP.cs and sockUDP.cs send and read, for tests and trials.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace RepSimulado
{
    public class RepSimulado : IDisposable
    {
        const byte DLE = 10, SOH = 1, ETX = 3;
        const byte OK = 0, NAO_ENCONTRADO = 1, COMANDO_INVALIDO = 2, SENHA_ERRADA = 255;
        const uint TAMANHO_MRP = 1000000;

        class Empregado { public int Sequencia; public long PIS; public string Nome; public string Cracha; public byte Biometria; }
        class Registro { public int NSR; public byte Tipo; public DateTime Data; public byte[] Dados; }

        readonly UdpClient _udp;
        readonly Thread _thread;
        readonly object _trava = new object();

        int _senha;
        byte[] _ip, _mascara = { 255, 255, 255, 0 }, _roteador = { 127, 0, 0, 1 };
        ushort _porta;
        byte _tipoIdentificacao = 1;
        DateTime _inicioVerao = new DateTime(2026, 10, 18), _fimVerao = new DateTime(2027, 2, 21);
        TimeSpan _ajusteRelogio = TimeSpan.Zero;
        readonly DateTime _inicioOperacao = DateTime.Now;
        readonly uint _numeroSerie;
        const ushort NUMERO_FABRICANTE = 1, NUMERO_MODELO = 1;

        byte _tipoDocumento = 1;
        long _documento, _cei;
        string _razaoSocial = "", _local = "";

        readonly List<Empregado> _empregados = new List<Empregado>();
        int _sequenciaEmpregado;
        readonly Dictionary<long, List<byte[]>> _templates = new Dictionary<long, List<byte[]>>();
        readonly List<Registro> _afd = new List<Registro>();

        /// <summary>Listens on 127.0.0.1:Porta (0 takes a free port, see Porta).</summary>
        public RepSimulado(int Porta, int Senha = 0)
        {
            _udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, Porta));
            var local = (IPEndPoint)_udp.Client.LocalEndPoint;
            _porta = (ushort)local.Port;
            _ip = local.Address.GetAddressBytes();
            _senha = Senha;
            _numeroSerie = (uint)local.Port;
            _thread = new Thread(Escutar) { IsBackground = true };
            _thread.Start();
        }

        public int Porta { get { return ((IPEndPoint)_udp.Client.LocalEndPoint).Port; } }

        DateTime Agora { get { return DateTime.Now + _ajusteRelogio; } }

        /// <summary>A punch by the employee holding the badge (AFD type 3); false for an unknown badge.</summary>
        public bool Marcar(string Cracha)
        {
            lock (_trava)
            {
                var emp = _empregados.FirstOrDefault(e => e.Cracha == Cracha);
                if (emp == null)
                    return false;
                Gravar(3, Agora, BCD(emp.PIS, 6));
                return true;
            }
        }

        /// <summary>How many templates the device holds for a PIS.</summary>
        public int QtdeTemplates(long PIS)
        {
            lock (_trava)
                return _templates.TryGetValue(PIS, out var lista) ? lista.Count : 0;
        }

        public void Dispose()
        {
            _udp.Client.Close();
        }

        void Escutar()
        {
            while (true)
            {
                IPEndPoint remoto = new IPEndPoint(IPAddress.Any, 0);
                byte[] pacote;
                try { pacote = _udp.Receive(ref remoto); }
                catch (ObjectDisposedException) { return; }
                catch (SocketException) { if (_udp.Client == null) return; continue; }

                byte[] resposta = Tratar(pacote);
                if (resposta != null)
                {
                    try { _udp.Send(resposta, resposta.Length, remoto); }
                    catch (ObjectDisposedException) { return; }
                }
            }
        }

        /// <summary>Request: DLE SOH, transaction, password (4), length (2), data, DLE ETX, BCC.</summary>
        byte[] Tratar(byte[] p)
        {
            if (p.Length < 13 || p[0] != DLE || p[1] != SOH)
                return null;
            int tamanho = BitConverter.ToUInt16(p, 7);
            if (p.Length != tamanho + 12 || p[9 + tamanho] != DLE || p[10 + tamanho] != ETX || p[11 + tamanho] != Soma(p, 11 + tamanho))
                return null;

            byte transacao = p[2];
            byte[] dados = new byte[tamanho];
            Array.Copy(p, 9, dados, 0, tamanho);

            byte[] resposta;
            lock (_trava)
            {
                if ((int)Desembaralhar(BitConverter.ToUInt32(p, 3), transacao) != _senha)
                    resposta = new byte[] { dados[0], SENHA_ERRADA };
                else
                    resposta = Executar(dados);
            }
            return Empacotar(transacao, resposta);
        }

        /// <summary>Reply: DLE SOH, transaction, length (2), data, DLE ETX, BCC.</summary>
        static byte[] Empacotar(byte transacao, byte[] dados)
        {
            byte[] r = new byte[dados.Length + 8];
            r[0] = DLE; r[1] = SOH; r[2] = transacao;
            Array.Copy(BitConverter.GetBytes((ushort)dados.Length), 0, r, 3, 2);
            Array.Copy(dados, 0, r, 5, dados.Length);
            r[5 + dados.Length] = DLE; r[6 + dados.Length] = ETX;
            r[7 + dados.Length] = Soma(r, 7 + dados.Length);
            return r;
        }

        static byte Soma(byte[] p, int ate)
        {
            int soma = 0;
            for (int i = 0; i < ate; i++) soma += p[i];
            return (byte)(soma % 256);
        }

        /// <summary>The rule of cFuncoes.EmbaralharSenha: XOR with a mask from the key byte.</summary>
        static uint Desembaralhar(uint senha, byte chave)
        {
            return senha ^ unchecked(((uint)chave + 1) * 0x9E3779B1);
        }

        byte[] Executar(byte[] d)
        {
            byte cmd = d[0];
            switch (cmd)
            {
                case 1: _ip = d.Skip(1).Take(4).ToArray(); break;
                case 2: _porta = BitConverter.ToUInt16(d, 1); break;
                case 3: _mascara = d.Skip(1).Take(4).ToArray(); break;
                case 4: _roteador = d.Skip(1).Take(4).ToArray(); break;
                case 5: _tipoIdentificacao = d[1]; break;
                case 6: _inicioVerao = LerData(d, 1, true); break;
                case 7: _fimVerao = LerData(d, 1, true); break;
                case 8: _senha = (int)Desembaralhar(BitConverter.ToUInt32(d, 2), d[1]); break;
                case 9: break;
                case 10:
                    DateTime antes = Agora, depois = LerData(d, 1, true);
                    _ajusteRelogio = depois - DateTime.Now;
                    Gravar(4, antes, DataBytes(depois, false));
                    break;
                case 51:
                    _tipoDocumento = d[1];
                    _documento = DeBCD(d, 2, 7);
                    _cei = DeBCD(d, 9, 6);
                    _razaoSocial = Texto(d, 15, 150);
                    _local = Texto(d, 165, 100);
                    Gravar(2, Agora, Concatenar(new[] { _tipoDocumento }, BCD(_documento, 7), BCD(_cei, 6), Campo(_razaoSocial, 150), Campo(_local, 100)));
                    break;
                case 52:
                    {
                        long pis = DeBCD(d, 1, 6);
                        var emp = _empregados.FirstOrDefault(e => e.PIS == pis);
                        byte operacao = (byte)(emp == null ? 'I' : 'A');
                        if (emp == null)
                            _empregados.Add(emp = new Empregado { PIS = pis, Sequencia = ++_sequenciaEmpregado });
                        emp.Nome = Texto(d, 7, 52);
                        emp.Cracha = Texto(d, 59, 20);
                        emp.Biometria = d[79];
                        Gravar(5, Agora, Concatenar(new[] { operacao }, BCD(pis, 6), Campo(emp.Nome, 52)));
                        break;
                    }
                case 53:
                    {
                        long pis = DeBCD(d, 1, 6);
                        var emp = _empregados.FirstOrDefault(e => e.PIS == pis);
                        if (emp == null)
                            return new byte[] { cmd, NAO_ENCONTRADO };
                        _empregados.Remove(emp);
                        _templates.Remove(pis);
                        Gravar(5, Agora, Concatenar(new[] { (byte)'E' }, BCD(pis, 6), Campo(emp.Nome, 52)));
                        break;
                    }
                case 54:
                    {
                        long pis = DeBCD(d, 1, 6);
                        if (!_empregados.Any(e => e.PIS == pis))
                            return new byte[] { cmd, NAO_ENCONTRADO };
                        if (!_templates.ContainsKey(pis))
                            _templates[pis] = new List<byte[]>();
                        _templates[pis].Add(d.Skip(7).ToArray());
                        break;
                    }
                case 55: _templates.Remove(DeBCD(d, 1, 6)); break;
                case 151: return LerAFD(d);
                case 152:
                    {
                        int anterior = BitConverter.ToInt32(d, 1);
                        var emp = _empregados.Where(e => e.Sequencia > anterior).OrderBy(e => e.Sequencia).FirstOrDefault();
                        if (emp == null)
                            return Resposta(cmd, BitConverter.GetBytes(0));
                        return Resposta(cmd, BitConverter.GetBytes(emp.Sequencia), BCD(emp.PIS, 6), Campo(emp.Nome, 52), Campo(emp.Cracha, 20), new[] { emp.Biometria });
                    }
                case 153:
                    {
                        string cracha = Texto(d, 1, 20);
                        var emp = _empregados.FirstOrDefault(e => e.Cracha == cracha && cracha != "");
                        return Resposta(cmd, BCD(emp == null ? 0 : emp.PIS, 6));
                    }
                default:
                    if (cmd > 100 && cmd <= 220)
                    {
                        byte[] valor = LerParametro(cmd);
                        if (valor != null)
                            return Resposta(cmd, valor);
                    }
                    return new byte[] { cmd, COMANDO_INVALIDO };
            }
            return new byte[] { cmd, OK };
        }

        byte[] LerParametro(byte parametro)
        {
            switch (parametro)
            {
                case 101: return _ip;
                case 102: return BitConverter.GetBytes(_porta);
                case 103: return _mascara;
                case 104: return _roteador;
                case 105: return new[] { _tipoIdentificacao };
                case 106: return DataBytes(_inicioVerao, true);
                case 107: return DataBytes(_fimVerao, true);
                case 110: return DataBytes(Agora, true);
                case 201: return BitConverter.GetBytes(_numeroSerie);
                case 202: return Concatenar(Encoding.Latin1.GetBytes(_razaoSocial), new byte[1]);
                case 203: return BCD(_documento, 7);
                case 204: return Concatenar(Encoding.Latin1.GetBytes(_local), new byte[1]);
                case 205: return BitConverter.GetBytes((uint)_empregados.Count);
                case 206: return BitConverter.GetBytes((uint)_afd.Count);
                case 207: return DataBytes(_inicioOperacao, true);
                case 208: return DataBytes(_afd.Count == 0 ? _inicioOperacao : _afd[_afd.Count - 1].Data, true);
                case 209: return BitConverter.GetBytes((uint)_afd.Count);
                case 210: return BitConverter.GetBytes(TAMANHO_MRP - (uint)_afd.Count);
                case 211: return BitConverter.GetBytes(TAMANHO_MRP);
                // Free space in bytes, at 38 bytes a record.
                case 212: return BitConverter.GetBytes((TAMANHO_MRP - (uint)_afd.Count) * 38);
                case 213: return Concatenar(new byte[] { 0x02, 0x00 }, BitConverter.GetBytes(_numeroSerie).Reverse().ToArray());
                case 214: return BitConverter.GetBytes(NUMERO_MODELO);
                case 215: return BitConverter.GetBytes(NUMERO_FABRICANTE);
                case 216: return BCD(_cei, 6);
                case 217: return new[] { _tipoDocumento };
                case 218: return new byte[] { 0 };
                case 219: return NumeroSerieCompleto();
                case 220: return Concatenar(new[] { _tipoDocumento }, BCD(_documento, 7), BCD(_cei, 6), Campo(_razaoSocial, 150), NumeroSerieCompleto());
                default: return null;
            }
        }

        byte[] NumeroSerieCompleto()
        {
            return Concatenar(BitConverter.GetBytes(NUMERO_FABRICANTE), BitConverter.GetBytes(NUMERO_MODELO), BitConverter.GetBytes(_numeroSerie));
        }

        /// <summary>The first record from the NSR asked whose date is in the period, else NSR 0.</summary>
        byte[] LerAFD(byte[] d)
        {
            int nsr = BitConverter.ToInt32(d, 1);
            DateTime de = new DateTime(BitConverter.ToInt16(d, 5), d[7], d[8]);
            DateTime ate = new DateTime(BitConverter.ToInt16(d, 9), d[11], d[12]);
            var reg = _afd.FirstOrDefault(r => r.NSR >= nsr && r.Data.Date >= de && r.Data.Date <= ate);
            if (reg == null)
                return Resposta(151, BitConverter.GetBytes(0));
            return Resposta(151, BitConverter.GetBytes(reg.NSR), new[] { reg.Tipo }, DataBytes(reg.Data, false), reg.Dados);
        }

        void Gravar(byte Tipo, DateTime Data, byte[] Dados)
        {
            _afd.Add(new Registro { NSR = _afd.Count + 1, Tipo = Tipo, Data = Data, Dados = Dados });
        }

        static byte[] Resposta(byte cmd, params byte[][] partes)
        {
            return Concatenar(new[] { new byte[] { cmd, OK } }.Concat(partes).ToArray());
        }

        static byte[] Concatenar(params byte[][] partes)
        {
            return partes.SelectMany(b => b).ToArray();
        }

        /// <summary>Year (Int16), month, day, hour, minute and, with segundos, second.</summary>
        static byte[] DataBytes(DateTime data, bool segundos)
        {
            var b = Concatenar(BitConverter.GetBytes((short)data.Year), new[] { (byte)data.Month, (byte)data.Day, (byte)data.Hour, (byte)data.Minute });
            return segundos ? Concatenar(b, new[] { (byte)data.Second }) : b;
        }

        static DateTime LerData(byte[] d, int i, bool segundos)
        {
            return new DateTime(BitConverter.ToInt16(d, i), d[i + 2], d[i + 3], d[i + 4], d[i + 5], segundos ? d[i + 6] : 0);
        }

        static byte[] BCD(long valor, int bytes)
        {
            byte[] b = new byte[bytes];
            for (int i = bytes - 1; i >= 0; i--)
            {
                b[i] = (byte)(valor % 10 | (valor / 10 % 10) << 4);
                valor /= 100;
            }
            return b;
        }

        static long DeBCD(byte[] d, int inicio, int bytes)
        {
            long valor = 0;
            for (int i = inicio; i < inicio + bytes; i++)
                valor = valor * 100 + (d[i] >> 4) * 10 + (d[i] & 0x0F);
            return valor;
        }

        static byte[] Campo(string texto, int tamanho)
        {
            byte[] b = new byte[tamanho];
            byte[] t = Encoding.Latin1.GetBytes(texto);
            Array.Copy(t, b, Math.Min(t.Length, tamanho));
            return b;
        }

        static string Texto(byte[] d, int inicio, int tamanho)
        {
            int fim = inicio;
            while (fim < inicio + tamanho && fim < d.Length && d[fim] != 0) fim++;
            return Encoding.Latin1.GetString(d, inicio, fim - inicio);
        }
    }
}
