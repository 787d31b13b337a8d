/*
 * Writes an AFD to a text file in the system's default encoding. The constructor replaces any
 * existing file. Abrir writes the type-1 header, and GravarRegistro appends each record line
 * unchanged while counting types 2 to 5. Fechar then appends the type-9 trailer with those counts
 * and closes the file. The ref parameters of Fechar are left untouched, because the result is the
 * file itself.
 */
using System;
using System.Text;
using System.Data;
using System.IO;

namespace RepGalrenix
{
    internal class cArqAFD : cAFD
    {
        StreamWriter _arquivo;

        // Records of types 2 to 5, counted for the trailer.
        int[] _quantidade = new int[6];

        public cArqAFD(string Arquivo)
        {
            try
            {
                // File.Delete does nothing when the file is absent, so the append-mode writer
                // below always starts from an empty file and never extends an earlier export.
                File.Delete(Arquivo);
                _arquivo = new StreamWriter(Arquivo, true, Encoding.Default);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Type-1 header: NSR 000000000, type 1, the 194 characters of parameter 220, the period
        /// asked (AAAAMMDD turned into DDMMAAAA) and the generation's date and time.
        /// </summary>
        public override void Abrir(string Cabecalho, string DataInicial, string DataFinal)
        {
            try
            {
                StringBuilder Registro = new StringBuilder();

                Registro.Append("000000000");
                Registro.Append("1");
                Registro.Append(Cabecalho);
                // Reorders AAAAMMDD into DDMMAAAA by taking the day (positions 6-7), then the
                // month (4-5), then the year (0-3). Text shorter than eight characters throws
                // ArgumentOutOfRangeException, which is rethrown.
                Registro.Append(DataInicial.Substring(6, 2) + DataInicial.Substring(4, 2) + DataInicial.Substring(0, 4));
                Registro.Append(DataFinal.Substring(6, 2) + DataFinal.Substring(4, 2) + DataFinal.Substring(0, 4));
                // The generation stamp is local time to the minute, twelve characters.
                Registro.Append(DateTime.Now.ToString("ddMMyyyyHHmm"));

                _arquivo.WriteLine(Registro.ToString());
            }
            catch
            {
                throw;
            }
        }

        public override bool GravarRegistro(byte Tipo, string Registro)
        {
            try
            {
                // Types outside 2 to 5 are still written but leave the trailer counts unchanged,
                // so slots 0 and 1 of the array stay zero.
                if (Tipo >= 2 && Tipo <= 5)
                    _quantidade[Tipo]++;

                _arquivo.WriteLine(Registro);
                return true;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Trailer: NSR 999999999, the counts of types 2, 3, 4 and 5 (nine digits each) and type 9.
        /// </summary>
        public override bool Fechar(ref DataTable Tabela, ref string Lista)
        {
            try
            {
                StringBuilder Registro = new StringBuilder("999999999");

                // Each count is zero-padded to nine digits, so a count of 42 becomes 000000042.
                for (int Tipo = 2; Tipo <= 5; Tipo++)
                    Registro.Append(_quantidade[Tipo].ToString().PadLeft(9, '0'));

                Registro.Append("9");

                _arquivo.WriteLine(Registro.ToString());
                // Close flushes the buffered writer, so until Fechar runs the file on disk may
                // lack its last records.
                _arquivo.Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
