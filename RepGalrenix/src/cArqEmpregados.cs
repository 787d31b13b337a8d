/*
 * Writes an employee list to a text file in the system's default encoding, replacing any existing
 * file. It writes one line per record passed to GravarRegistro, including the "2" header when
 * Abrir asks for it. Fechar only closes the file and leaves both ref parameters untouched.
 */
using System;
using System.Text;
using System.Data;
using System.IO;

namespace RepGalrenix
{
    internal class cArqEmpregados : cCadEmpregados
    {
        StreamWriter _arquivo;

        public cArqEmpregados(string NomeArquivo)
        {
            try
            {
                File.Delete(NomeArquivo);
                _arquivo = new StreamWriter(NomeArquivo, true, Encoding.Default);
            }
            catch
            {
                throw;
            }

        }

        public override bool GravarRegistro(string Registro)
        {
            try
            {
                _arquivo.WriteLine(Registro);
                return true;
            }
            catch
            {
                throw;
            }
        }

        public override bool Fechar(ref DataTable Tabela, ref string Lista)
        {
            try
            {
                // Close flushes the writer; false reports a failure here.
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
