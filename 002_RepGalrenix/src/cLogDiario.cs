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
            _nomeArquivo = NomeArquivo;
            // Date is fixed when the log is created, so a long-running instance keeps writing to
            // the same day's file.
            _nomeArquivo = DefinirNomeArquivo();
        }

        string MontarRegistro(string Mensagem)
        {
            // Frame 2 skips MontarRegistro and Adicionar, so the record names the method that
            // called Adicionar.
            StackFrame _frame = new StackFrame(2);
            StringBuilder b = new StringBuilder();
            b.Append(DateTime.Now.ToLongTimeString());
            b.Append(" - ");
            b.Append(_frame.GetMethod().Name);
            b.Append(" - ");
            b.Append(Mensagem);
            return b.ToString();
        }

        public void Adicionar(string Mensagem)
        {
            string registro = MontarRegistro(Mensagem);
            GravarEmArquivo(registro);
        }

        string DefinirNomeArquivo()
        {
            // Directory part is dropped, so the log lands in the current working directory, e.g.
            // "log.txt" becomes "log_YYYYMMDD.txt".
            var strName = Path.GetFileNameWithoutExtension(_nomeArquivo);
            var strExt = Path.GetExtension(_nomeArquivo);
            var strPath = strName + "_" + new cFuncoes().FormatarDataAAAAMMDD() + strExt;
            return strPath;
        }

        void GravarEmArquivo(string Registro)
        {
            try
            {
                // File is opened and closed on every record so each line reaches disk; write
                // failures are swallowed so logging never stops the caller.
                StreamWriter Arquivo = new StreamWriter(_nomeArquivo, true, System.Text.Encoding.Default);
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
