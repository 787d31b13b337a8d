using System;
using System.Text;
using System.Diagnostics;
using System.IO;

namespace RepGalrenix
{
    class cLogDiario
    {
        string _nomeArquivo = "";

        public cLogDiario(string NomeArquivo)
        {
            // The day's file name is made on each record, so a long-running instance moves to a
            // new file each day.
            _nomeArquivo = NomeArquivo;
        }

        string MontarRegistro(string Mensagem)
        {
            // Frame 2 skips MontarRegistro and Adicionar, so the record names the method that
            // called Adicionar.
            StackFrame Frame = new StackFrame(2);
            StringBuilder Registro = new StringBuilder();
            Registro.Append(DateTime.Now.ToLongTimeString());
            Registro.Append(" - ");
            Registro.Append(Frame.GetMethod().Name);
            Registro.Append(" - ");
            Registro.Append(Mensagem);
            return Registro.ToString();
        }

        public void Adicionar(string Mensagem)
        {
            string registro = MontarRegistro(Mensagem);
            GravarEmArquivo(registro);
        }

        string DefinirNomeArquivo()
        {
            // The directory is kept, e.g. "log.txt" becomes "log_YYYYMMDD.txt" in the current
            // working directory and "C:\Logs\log.txt" becomes "C:\Logs\log_YYYYMMDD.txt".
            var strName = Path.GetFileNameWithoutExtension(_nomeArquivo);
            var strExt = Path.GetExtension(_nomeArquivo);
            var strPath = Path.Combine(Path.GetDirectoryName(_nomeArquivo),
                                       strName + "_" + new cFuncoes().FormatarDataAAAAMMDD() + strExt);
            return strPath;
        }

        void GravarEmArquivo(string Registro)
        {
            try
            {
                // File is opened and closed on every record so each line reaches disk; write
                // failures are swallowed so logging never stops the caller.
                StreamWriter Arquivo = new StreamWriter(DefinirNomeArquivo(), true, System.Text.Encoding.Default);
                Arquivo.WriteLine(Registro);
                Arquivo.Close();
            }
            catch (Exception)
            {
                // bom, não há muito o que uma mensagem de erro poderia resolver!
                // ...exceto, talvez que o serviço fosse abortado, ou que o usuario fosse notificado de alguma forma nova
            }
        }
    }
}
