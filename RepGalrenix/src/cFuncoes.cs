using System;
using System.Text;

namespace RepGalrenix
{
    /// <summary>
    /// Helpers shared by REP, sockUDP and cLogDiario: random bytes, password scrambling, BCD and
    /// the fixed-size text fields of the packets (one byte a character, ISO-8859-1).
    /// </summary>
    internal class cFuncoes
    {
        static Random _aleatorio = new Random();

        public byte ByteRandomico()
        {
            lock (_aleatorio)
            {
                return (byte)_aleatorio.Next(256);
            }
        }

        public byte ByteRandomico(int Semente)
        {
            return (byte)new Random(Semente).Next(256);
        }

        /// <summary>
        /// XOR with a mask drawn from the key byte; the same call with the same key undoes it.
        /// </summary>
        public uint EmbaralharSenha(int Senha, byte Chave)
        {
            uint Mascara = unchecked(((uint)Chave + 1) * 0x9E3779B1);
            return unchecked((uint)Senha) ^ Mascara;
        }

        public string FormatarDataAAAAMMDD()
        {
            return DateTime.Now.ToString("yyyyMMdd");
        }

        public string TirarCaracteresEstranhos(string Texto)
        {
            StringBuilder Digitos = new StringBuilder();

            foreach (char C in Texto ?? "")
            {
                if (C >= '0' && C <= '9')
                    Digitos.Append(C);
            }

            return Digitos.ToString();
        }

        public string TirarEspacos(string Texto)
        {
            return (Texto ?? "").Replace(" ", "");
        }

        /// <summary>
        /// Two decimal digits a byte, the most significant first: 12345678901 with 12 digits gives
        /// 01 23 45 67 89 01.
        /// </summary>
        public void ConverterInt64ParaBCD(long Valor, ref byte[] Buff, int Digitos)
        {
            Buff = new byte[Digitos / 2];

            for (int I = Buff.Length - 1; I >= 0; I--)
            {
                int Baixo = (int)(Valor % 10);
                Valor /= 10;
                int Alto = (int)(Valor % 10);
                Valor /= 10;
                Buff[I] = (byte)((Alto << 4) | Baixo);
            }
        }

        public void ConverterBCDParaInt64(byte[] Dados, int Inicio, int Tamanho, ref long Valor)
        {
            Valor = 0;

            for (int I = Inicio; I < Inicio + Tamanho; I++)
            {
                Valor = (Valor * 100) + ((Dados[I] >> 4) * 10) + (Dados[I] & 0x0F);
            }
        }

        public void CopiarStringParaByteArray(string Texto, int Tamanho, byte[] Destino, int Posicao)
        {
            byte[] Bytes = Encoding.Latin1.GetBytes(Texto ?? "");
            Array.Copy(Bytes, 0, Destino, Posicao, Math.Min(Bytes.Length, Tamanho));
        }

        public string CopiarByteArrayParaString(byte[] Dados, int Posicao, int Tamanho)
        {
            StringBuilder Texto = new StringBuilder();

            for (int I = Posicao; I < Posicao + Tamanho && I < Dados.Length; I++)
            {
                if (Dados[I] == 0)
                    break;

                Texto.Append((char)Dados[I]);
            }

            return Texto.ToString();
        }
    }
}
