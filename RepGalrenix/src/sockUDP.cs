/*
 * Sends one framed request over UDP and returns the checked payload of the reply.
 * EmpacotarEnviarDados builds the request with EmpacotarDados, sends it and waits for one reply in
 * EnviarPacote, then validates and unpacks the reply with DesempacotarDados. Timeouts and framing
 * errors reach the caller as exceptions, never as a false result. A request is DLE, SOH, a random
 * transaction byte, a hash computed from the password and that byte, a two-byte payload length,
 * the payload, DLE, ETX and a checksum byte; a reply has the same shape without the hash.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace RepGalrenix
{
    internal class sockUDP
    {
        const int DLE = 10;
        const int SOH = 0x01;
        const int STX = 0x02;
        const int ETX = 0x03;

        cLogDiario _log;

        public sockUDP( cLogDiario log)
        {
            _log = log;
        }

        /// <summary>
        /// Transacao receives the transaction byte written into the request. The reply's
        /// transaction byte is not compared with it.
        /// </summary>
        public bool EmpacotarEnviarDados(string IP, int Porta, byte[] Dados, int Senha, ref byte Transacao, ref byte[] DadosResposta)
        {
            try
            {
                byte[] Pacote = null;
                byte[] Resposta = null;

                EmpacotarDados(Dados, Senha, ref Pacote);
                Transacao = Pacote[2];
                EnviarPacote(IP, Porta, Pacote, ref Resposta);
                return DesempacotarDados(Resposta, ref DadosResposta);
            }
            catch
            {
                throw;
            }
        }

        void EmpacotarDados(byte[] Dados, int Senha, ref byte[] Pacote)
        {
            try
            {
                // These offsets describe a layout with no password field. The += 4 steps below
                // shift every field after the transaction byte by four, which leaves positions 3
                // to 6 for the hash.
                int TamanhoSegundaParte = 8,
                    TamanhoDados = Dados.Length,
                    PosDLE = 0, PosSOH = 1, PosTransacao = 2, PosSenha = 3, PosTamanho = 3, PosData = 3 + 2,
                    PosDLE2 = PosData + TamanhoDados, PosETX = PosDLE2 + 1, PosBCC = PosETX + 1;

                TamanhoSegundaParte += 4;
                PosTamanho += 4;
                PosData += 4;
                PosDLE2 += 4;
                PosETX += 4;
                PosBCC += 4;

                // For example, 3 payload bytes give a 15-byte array: length at 7-8, data at 9-11,
                // DLE at 12, ETX at 13 and BCC at 14. Only the low two bytes of the length are
                // stored, and the reader parses them as a signed Int16, so a payload must stay
                // within 32767 bytes.
                Pacote = new byte[TamanhoDados + TamanhoSegundaParte];

                //Adicionar o DLE+SOH
                Pacote[PosDLE] = DLE;
                Pacote[PosSOH] = SOH;

                //Adiciona o BYTE de transação aleatorio
                Pacote[PosTransacao] = new cFuncoes().ByteRandomico();

                //Adiciona o Hash de senha (Embaralha a senha)
                var HashSenha = new cFuncoes().EmbaralharSenha(Senha, Pacote[PosTransacao]);
                byte[] bHashSenha = BitConverter.GetBytes(HashSenha);
                Array.Copy(bHashSenha, 0, Pacote, PosSenha, bHashSenha.Length);

                //ADiciona o tamanho dos dados
                Array.Copy(BitConverter.GetBytes(TamanhoDados), 0, Pacote, PosTamanho, 2);

                //Adiciona os Dados
                Array.Copy(Dados, 0, Pacote, PosData, TamanhoDados);

                //Adiciona o DLE+ETX
                Pacote[PosDLE2] = DLE;
                Pacote[PosETX] = ETX;

                //Calcula o BlockCheckChar - Soma os bytes do PacoteEntrada - Limita em 256
                Pacote[PosBCC] = CalcularBCC(Pacote);

            }
            catch
            {
                throw;
            }
        }

        void EnviarPacote(string IP, int Porta, byte[] Pacote, ref byte[] Resposta)
        {
            // The client is created outside the try so that the finally block can close it on
            // every path.
            UdpClient UDP = new UdpClient();
            try
            {
                System.Net.IPAddress EndIP = System.Net.IPAddress.Parse(IP);
                IPEndPoint EndPoint = new IPEndPoint(EndIP, Porta);
                UDP.Connect(EndPoint);
                UDP.Send(Pacote, Pacote.Length);

                var DataInicio = DateTime.Now;
                Thread.Sleep(5);

                // Available is polled every 5 ms instead of blocking in Receive, so the wait ends
                // with an exception once 2000 ms pass without data.
                while (true)
                {
                    if (UDP.Available > 0)
                    {
                        break;
                    }
                    else
                    {
                        //Contar tempo para timeout
                        if (VerificarTimeOut(DataInicio, 2000))
                        {
                            UDP.Close();
                            throw new Exception(string.Format("Ocorreu timeout de comunicação com {0}:{1}", IP, Porta.ToString()));
                        }
                    }
                    Thread.Sleep(5);
                }

                Resposta = UDP.Receive(ref EndPoint);
                UDP.Close();
            }
            catch
            {
                throw;
            }
            finally
            {
                // Also closes the socket when Connect, Send or Receive throws.
                UDP.Close();
            }
        }

        bool DesempacotarDados(byte[] Pacote, ref byte[] Dados)
        {
            try
            {
                // A reply has no password field: DLE at 0, SOH at 1, transaction at 2, length at
                // 3-4 and data from 5, then DLE, ETX and BCC as the last three bytes, for 8
                // control bytes. For example, a 14-byte reply carries 6 data bytes, with DLE at
                // 11, ETX at 12 and BCC at 13.
                int TamanhoControle = 8,
                    PosDLE = 0, PosSOH = 1, PosTamanho = 3, PosData = 5, PosDLE2 = Pacote.Length - 3, PosETX = PosDLE2 + 1, PosBCC = PosETX + 1;

                //Verifica se o tamanho da mensagem está correto - Tem que ser maior que o tamanho de controle
                int TamanhoDados = Pacote.Length - TamanhoControle;
                // This check runs before any indexing, so any reply of 8 bytes or fewer fails
                // here, including one with control bytes but no payload.
                if (TamanhoDados <= 0)
                {
                    throw new Exception(string.Format("Mensagem muito pequena [{0} bytes] ", Pacote.Length.ToString()));
                }


                //Verificar Primeiro DLE
                if (Pacote[PosDLE] != DLE)
                {
                    throw new Exception("Primeiro DLE errado. " + Pacote[PosDLE].ToString());
                }

                //Verificar o SOH
                if (Pacote[PosSOH] != SOH)
                {
                    throw new Exception("SOH errado. " + Pacote[PosSOH].ToString());
                }

                //Buscar tamanho - Converter os dois bytes em Int16
                TamanhoDados = BitConverter.ToInt16(Pacote, PosTamanho);
                // The declared length must match the datagram size exactly, so extra or missing
                // bytes are rejected.
                if ((TamanhoDados + TamanhoControle) != Pacote.Length)
                {
                    throw new Exception("Tamanho retornado errado. Esperado " + (TamanhoDados + TamanhoControle).ToString() + " veio " + Pacote.Length.ToString());
                }

                //Verificar o segundo DLE
                if (Pacote[PosDLE2] != DLE)
                {
                    throw new Exception("Segundo DLE errado. " + Pacote[PosDLE2].ToString());
                }

                //Verificar o ETX
                if (Pacote[PosETX] != ETX)
                {
                    throw new Exception("ETX errado. " + Pacote[PosETX].ToString());
                }

                //Verificar o BCC
                int BCC = 0;
                // The sum covers every byte before the BCC, the same span that CalcularBCC sums
                // when packing.
                for (int i = 0; i < PosBCC; i++)
                {
                    BCC = BCC + Pacote[i];
                }
                BCC = BCC % 256;

                if (Pacote[PosBCC] != (byte)BCC)
                {
                    throw new Exception("BCC errado. Esperado " + BCC.ToString() + " veio " + Pacote[PosBCC].ToString());
                }


                //Recuperar Dados
                Dados = new byte[TamanhoDados];
                Array.Copy(Pacote, PosData, Dados, 0, TamanhoDados);
                return true;
            }
            catch
            {
                throw;
            }
        }

        byte CalcularBCC(byte[] Dados)
        {
            // The last byte is included in the sum. When packing, that byte is the BCC slot and is
            // still zero, so the result equals the sum of all earlier bytes.
            return CalcularBCC(Dados, 0, Dados.Length - 1);
        }

        byte CalcularBCC(byte[] Dados, int ByteFinal)
        {
            return CalcularBCC(Dados, 0, ByteFinal);
        }

        /// <summary>
        /// ByteFinal is inclusive, and indices past the end of the array are skipped. For example,
        /// bytes 10, 1, 200 and 100 sum to 311, and 311 % 256 gives 55.
        /// </summary>
        byte CalcularBCC(byte[] Dados, int ByteInicial, int ByteFinal)
        {
            try
            {
                int BCC = 0;

                for (int i = ByteInicial; i <= ByteFinal; i++)
                {
                    if (i > Dados.Length - 1)
                    {
                        break;
                    }

                    BCC = BCC + Dados[i];
                }

                BCC = BCC % 256;
                return (byte)BCC;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Returns true once more than TimeOut milliseconds have passed since UltimaData, and a
        /// TimeOut of zero counts as expired at once. The check uses the local clock, so a clock
        /// change during the wait shortens or lengthens it.
        /// </summary>
        bool VerificarTimeOut(DateTime UltimaData, int TimeOut)
        {
            try
            {
                if (TimeOut == 0)
                    return true;

                if (DateTime.Now.CompareTo(UltimaData.AddMilliseconds(TimeOut)) > 0)
                    return true;

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
