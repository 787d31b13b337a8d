/*
 * Imports semicolon-separated text files and sends their records to a REP device addressed by IP,
 * port and numeric password. A file's first line is an integer header naming its kind. Arquivo
 * reads that header, calls the matching Importar* reader, which rechecks it and turns each later
 * line into a tb* object through GetLinha, then hands the result to the matching Enviar* sender
 * over one REP instance. Readers signal failure with null and leave the reason in errMessage,
 * which Arquivo copies into errDescription; senders set errNumber and errDescription themselves.
 * Device errors that cTratarErro tolerates are logged as warnings through the optional ILog.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using RepGalrenix;




namespace Galrenix
{
    public class cImportar
    {
        /// <summary>
        /// Values are the integers expected on a file's first line. Desconhecido (0) is also what
        /// GetTipoArquivo returns when that line cannot be read or parsed.
        /// </summary>
        public enum eTipoArquivo
        {
            Desconhecido = 0,
            Empregador = 1,
            Empregados = 2,
            Configuracao = 3,
            Biometrias = 4,
        }

        /// <summary>
        /// Reason for the last failure of a reader or parse helper. Callers read it right after a
        /// null or false result, since any later helper call may overwrite it.
        /// </summary>
        public string errMessage;
        /// <summary>
        /// Stays null with the parameterless constructor, so every use is guarded and warnings are
        /// then silently dropped.
        /// </summary>
        private ILog _log;


        public cImportar() { }
        public cImportar(ILog Log)
        {
            _log = Log;
        }


        /// <summary>
        /// Método descontinuado
        /// </summary>
        public bool Arquivo(cImportar.eTipoArquivo TipoArquivo, string sArquivo, string IP, int Porta, int Senha, ref int errNumber, ref string errDescription)
        {
            // The header is read in a separate pass. A missing or unreadable file yields 0 here,
            // so this overload reports 29 rather than the "not found" error 5.
            int tipo = GetTipoArquivo(sArquivo);

            if (!ArquivoCorreto(TipoArquivo, tipo))
            {
                errNumber = 29;
                errDescription = "Tipo incorreto de arquivo!";
                return false;
            }

            // The delegated overload opens the file again and rereads the header to pick the
            // reader.
            return Arquivo(sArquivo, IP, Porta, Senha, ref errNumber, ref errDescription);
        }
        /// <summary>
        /// Método descontinuado
        /// </summary>
        public bool Arquivo(string Arquivo, string IP, int Porta, int Senha, ref int errNumber, ref string errDescription)
        {
            try
            {
                // Only this check yields error 5; its literal message matches the one
                // ArquivoExiste puts in errMessage.
                if (!ArquivoExiste(Arquivo))
                {
                    errNumber = 5; 
                    errDescription = "Arquivo não localizado!";
                    return false;
                }

                // An empty file, a non-numeric header or an unknown number all end in the default
                // case with error 8.
                int Tipo = GetTipoArquivo(Arquivo);

                // One device object serves the whole file and is disposed when the block ends,
                // including on every early return below.
                using (REP TRep = new REP())
                {
                    switch (Tipo)
                    {
                        case (int)eTipoArquivo.Empregador:
                            tbEmpregador Emp = ImportarEmpregadorTXT(Arquivo);

                            // Null means reading or parsing failed; errMessage from
                            // ImportarEmpregadorTXT becomes the description. The other cases
                            // follow the same pattern with their own error numbers.
                            if (Emp == null)
                            {
                                errNumber = 7;
                                errDescription = errMessage;
                                return false;
                            }

                            if (!EnviarEmpregador(Emp, TRep, IP, Porta, Senha, ref errNumber, ref errDescription))
                                return false;

                            break;

                        case (int)eTipoArquivo.Empregados:
                            List<tbPessoas> ListaP = ImportarPessoasTXT(Arquivo);

                            if (ListaP == null)
                            {
                                errNumber = 6;
                                errDescription = errMessage;
                                return false;
                            }

                            if (!EnviarEmpregados(ListaP, TRep, IP, Porta, Senha, ref errNumber, ref errDescription))
                                return false;

                            break;

                        case (int)eTipoArquivo.Configuracao:
                            List<tbSetConfig> ListaC = ImportarConfiguracao(Arquivo);

                            if (ListaC == null)
                            {
                                errNumber = 19;
                                errDescription = errMessage;
                                return false;
                            }

                            if (!EnviarConfiguracoes(ListaC, TRep, IP, Porta, Senha, ref errNumber, ref errDescription))
                                return false;
                            break;

                        case (int)eTipoArquivo.Biometrias:
                            List<tbBiometrias> lstBio = ImportarBiometriasTXT(Arquivo);

                            if (lstBio == null)
                            {
                                errNumber = 28;
                                errDescription = errMessage;
                                return false;
                            }

                            if (!EnviarBiometrias(lstBio, TRep, IP, Porta, Senha, ref errNumber, ref errDescription))
                                return false;

                            break;

                        // Header numbers outside 1 to 4 land here, including 0 from an unreadable
                        // header.
                        default:
                            errNumber = 8;
                            errDescription = "Arquivo [" + Arquivo + "] com formato desconhecido.";
                            return false;
                    }
                }

                // Reached only when the sender returned true. This overwrites any warning text a
                // sender left in errDescription for a tolerated record.
                errNumber = 0;
                errDescription = "Arquivo [" + Arquivo + "] tratado com êxito.";
                
                return true;
            }
            catch
            { throw; }
        }

        private bool EnviarEmpregador(tbEmpregador Emp, REP TRep, string IP, int Porta, int Senha, ref int errNumber, ref string errDescription)
        {
            try
            {
                // Emp.TipoDoc is cast to REP.eTipoDocumento without a range check, so any integer
                // from the file is passed through.
                if (!TRep.CadastrarEmpregador(
                    IP,
                    Porta,
                    Senha,
                    (REP.eTipoDocumento)Emp.TipoDoc,
                    Emp.NumeroDoc,
                    Emp.CEI,
                    Emp.RazaoSocial,
                    Emp.Local
                    ))
                {
                    // Error 10 is a failure the device call reports through TRep.ErrorException;
                    // 11 is an exception thrown during the call.
                    errNumber = 10;
                    errDescription = TRep.ErrorException.Message;
                    return false;
                }
                 
                return true;
            }
            catch (Exception Error)
            {
                errNumber = 11;
                errDescription = Error.Message;
                return false;
            }
        }

        private bool EnviarEmpregados(List<tbPessoas> ListaPessoas, REP TRep, string IP, int Porta, int Senha, ref int errNumber, ref string errDescription)
        {
            try
            {
                // Records are applied in file order and the loop stops at the first hard failure.
                // Records before it have already been applied on the device.
                foreach (tbPessoas Pessoa in ListaPessoas)
                {
                    // "E" comes from GetLinha when the record's first field is "2". Every other
                    // record is treated as an inclusion.
                    if (Pessoa.Acao == "E")
                    {
                        if (!TRep.ExcluirEmpregado(
                        IP, 
                        Porta, 
                        Senha, 
                        Pessoa.PIS))
                        {
                            errNumber = 12;
                            errDescription = TRep.ErrorException.Message;
                            return false;
                        }
                    }
                    else
                    {
                        if (!TRep.CadastrarEmpregado(
                        IP,
                        Porta,
                        Senha,
                        Pessoa.PIS,
                        Pessoa.Nome,
                        Pessoa.Cracha,
                        Pessoa.UsaBiometria
                        ))
                        {
                            // When cTratarErro accepts the device message, the record is logged as
                            // a warning and the loop goes on instead of failing with 13.
                            if (!cTratarErro.TratarErroLogMensagem(TRep.ErrorException.Message))
                            {
                                errNumber = 13;
                                errDescription = string.Format("{0} - PIS=[{1}], Nome=[{2}], Crachá=[{3}]", TRep.ErrorException.Message, Pessoa.PIS, Pessoa.Nome, Pessoa.Cracha);
                                return false;
                            }

                            // errNumber is left unchanged and the method can still return true;
                            // Arquivo then replaces this text with its success message.
                            errDescription = string.Format("AVISO=[{0}], PIS=[{1}], Nome=[{2}], Crachá=[{3}]", TRep.ErrorException.Message, Pessoa.PIS, Pessoa.Nome, Pessoa.Cracha);
                            if (_log != null)
                                _log.Adicionar(errDescription, eTipoMsg.AVISO);
                        }
                    }
                }

                return true;
            }
            catch (Exception Error)
            {
                errNumber = 14;
                errDescription = Error.Message;
                return false;
            }
        }

        private bool EnviarBiometrias(List<tbBiometrias> ListaBIO, REP TRep, string IP, int Porta, int Senha, ref int errNumber, ref string errDescription)
        {
            // GetLinha rejects blank PIS values, so this empty start always differs from the first
            // record's PIS and triggers a deletion.
            string PisAnt = "";
            try
            {
                foreach (tbBiometrias BIO in ListaBIO)
                {
                    //Se mudou de Empregado, entao, exclui TODAS as biométrias
                    if (PisAnt != BIO.PIS)
                    {
                        // Failing to clear an employee's biometrics aborts the whole import with
                        // error 25.
                        if (!TRep.ExcluirBiometriasEmpregado(IP, Porta, Senha, BIO.PIS))
                        {
                            errNumber = 25;
                            errDescription = TRep.ErrorException.Message + " [PIS=" + BIO.PIS + "]";
                            return false;
                        }

                        PisAnt = BIO.PIS;
                    }

                    // Acao 2 records only cause the deletion above and send nothing else.
                    if (BIO.Acao == 1)
                        if (!TRep.CadastrarBiometria(IP, Porta, Senha, BIO.PIS, BIO.Template))
                        {
                            // A tolerated registration error is logged and skipped like in
                            // EnviarEmpregados; any other aborts with 26.
                            if (!cTratarErro.TratarErroLogMensagem(TRep.ErrorException.Message))
                            {
                                errNumber = 26;
                                errDescription = string.Format("{0} - PIS=[{1}]", TRep.ErrorException.Message, BIO.PIS);
                                return false;
                            }

                            errDescription = string.Format("AVISO=[{0}], PIS=[{1}]", TRep.ErrorException.Message, BIO.PIS);
                            if (_log != null)
                                _log.Adicionar(errDescription, eTipoMsg.AVISO);
                        }
                }

                return true;
            }
            catch (Exception Error)
            {
                errNumber = 27;
                errDescription = Error.Message;
                return false;
            }
        }

        private bool EnviarConfiguracoes(List<tbSetConfig> ListaConfig, REP TRep, string IP, int Porta, int Senha, ref int errNumber, ref string errDescription)
        {
            try
            {
                // Parameters are sent one at a time in file order. A failure stops the loop with
                // 20, and parameters sent before it stay applied.
                foreach (tbSetConfig Conf in ListaConfig)
                {
                    if (!TRep.EnviarConfiguracao(
                    IP,
                    Porta,
                    Senha,
                    Conf.Parametro,
                    Conf.Valor
                    ))
                    {
                        errNumber = 20;
                        errDescription = TRep.ErrorException.Message;
                        return false;
                    }
                    
                }

                return true;
            }
            catch (Exception Error)
            {
                errNumber = 21;
                errDescription = Error.Message;
                return false;
            }
        }

        private List<tbSetConfig> ImportarConfiguracao(string Arquivo)
        {
            try
            {
                List<tbSetConfig> ListaConfig = new List<tbSetConfig>();

                // errMessage is set by ArquivoExiste before null is returned.
                if (!ArquivoExiste(Arquivo))
                {
                    return null;
                }

                // Code page 28591 is ISO-8859-1, so each byte maps to one character. Every reader
                // here opens files with it.
                using (StreamReader sr = new StreamReader(Arquivo, System.Text.Encoding.GetEncoding(28591)))
                {
                    // An empty file makes ReadLine return null and int.Parse throw; the catch
                    // below turns that into null with the exception's message.
                    if (ArquivoCorreto(eTipoArquivo.Configuracao, int.Parse(sr.ReadLine())) == false)
                    {
                        return null;
                    }

                    string str;
                    while ((str = sr.ReadLine()) != null)
                    {
                        Object Conf = null;
                        // A single bad line discards the whole list, not just that line.
                        if (!GetLinha(eTipoArquivo.Configuracao, str, ref Conf))
                        {
                            return null;
                        }

                        // GetLinha returns true with a null object for an unrecognized parameter
                        // name, so such lines are skipped rather than failing.
                        if (Conf != null)
                        {
                            ListaConfig.Add((tbSetConfig)Conf);
                        }
                    }
                }

                return ListaConfig;
            }
            catch (Exception Error)
            {
                errMessage = Error.Message;
                return null;
            }
        }

        /// <summary>
        /// Código descontinuado
        /// </summary>
        public List<tbPessoas> ImportarPessoasTXT(string Arquivo)
        {
            try
            {
                List<tbPessoas> ListaPessoas = new List<tbPessoas>();

                if (!ArquivoExiste(Arquivo)) 
                {
                    return null;
                }
                                
                using (StreamReader sr = new StreamReader(Arquivo, System.Text.Encoding.GetEncoding(28591)))
                {
                    if (ArquivoCorreto(eTipoArquivo.Empregados, int.Parse(sr.ReadLine())) == false)	
                    {
                        return null;
                    }

                    string str;
                    while ((str = sr.ReadLine()) != null)
                    {
                        Object Pessoa = null;
                        // A blank line splits into one empty field and fails the field count, so
                        // blank lines anywhere abort the import.
                        if (!GetLinha(eTipoArquivo.Empregados, str, ref Pessoa))
                        {
                            return null;
                        }

                        ListaPessoas.Add((tbPessoas)Pessoa);
                    }
                }
                return ListaPessoas;
            }
            catch (Exception Error)
            {
                errMessage = Error.Message;
                return null;
            }
        }

        /// <summary>
        /// Same layout as the employee reader; each record is a tbBiometrias whose template
        /// GetLinha has already expanded to 512 bytes.
        /// </summary>
        private List<tbBiometrias> ImportarBiometriasTXT(string Arquivo)
        {
            try
            {
                List<tbBiometrias> ListaBIO = new List<tbBiometrias>();

                if (!ArquivoExiste(Arquivo))
                {
                    return null;
                }

                using (StreamReader sr = new StreamReader(Arquivo, System.Text.Encoding.GetEncoding(28591)))
                {
                    if (ArquivoCorreto(eTipoArquivo.Biometrias, int.Parse(sr.ReadLine())) == false)
                    {
                        return null;
                    }

                    string str;
                    while ((str = sr.ReadLine()) != null)
                    {
                        Object Pessoa = null;
                        if (!GetLinha(eTipoArquivo.Biometrias, str, ref Pessoa))
                        {
                            return null;
                        }

                        ListaBIO.Add((tbBiometrias)Pessoa);
                    }
                }
                return ListaBIO;
            }
            catch (Exception Error)
            {
                errMessage = Error.Message;
                return null;
            }
        }

        private int GetTipoArquivo(string Arquivo)
        {
            try
            {
                using (StreamReader sr = new StreamReader(Arquivo, System.Text.Encoding.GetEncoding(28591)))
                {
                    // Only the first line is read; the rest of the file is left for the readers.
                    return int.Parse(sr.ReadLine());
                }
            }
            catch (Exception Error)
            {
                errMessage = Error.Message;
                return 0;
            }
        }

        /// <summary>
        /// Sets errMessage on failure so callers that return null keep a reason.
        /// </summary>
        private bool ArquivoExiste(string Arquivo)
        {
            if (!File.Exists(Arquivo))
            {
                errMessage = "Arquivo não localizado!";
                return false;
            }
            return true;
        }

        private bool ArquivoCorreto(eTipoArquivo TipoArquivo, int Cabecalho)
        {
            // Example: a file whose first line is 2 passes only for Empregados.
            if (Cabecalho != (int)TipoArquivo)
            {
                errMessage = "Tipo incorreto de arquivo!";
                return false;
            }
            return true;
        }

        private bool GetLinha(eTipoArquivo TipoArquivo, string Linha, ref Object Objeto)
        {
            try
            {
                // Split does not trim, so spaces stay in every field; only the PIS blank check and
                // the template parse trim their own copies.
                string[] Registro = Linha.Split(';');

                switch (TipoArquivo)
                {
                    case eTipoArquivo.Configuracao:
                        var Conf = new tbSetConfig();

                        // Configuration lines need exactly two fields, so a value containing ';'
                        // is rejected.
                        if (Registro.Length != 2)
                        {
                            errMessage = "Número de parâmetros incorreto! [Registro=" + Linha + "]";
                            return false;
                        }
                        // Matching is by enum member name, case-insensitive, with the file value
                        // trimmed. A name that matches a member valued 0 is skipped the same way
                        // as an unknown name.
                        var iParam = (int)GetParametroSetConfig(Registro[0]);

                        if (iParam == 0)
                        {
                            if (_log != null)
                                _log.Adicionar(2, string.Format("Parametro [{0}] invalido", Registro[0]), 0);

                            Objeto = null;
                            return true;
                        }

                        Conf.Parametro = (REP.eParamSetConfig)iParam;
                        Conf.Valor = Registro[1];
                        Objeto = Conf;
                        break;

                    case eTipoArquivo.Empregados:
                        var Pes = new tbPessoas();

                        if (Registro.Length < 2)
                        {
                            errMessage = "Número de parâmetros incorreto! [Registro=" + Linha + "]";
                            return false;
                        }

                        // Example: "2;123" yields exclusion "E" for PIS 123 with no more fields
                        // needed. "1;123;X;7;1" yields inclusion "I" with UsaBiometria true.
                        Pes.Acao = (Registro[0] == "2" ? "E" : "I");
                        Pes.PIS = Registro[1];

                        // The blank check trims, but the stored PIS keeps any surrounding spaces
                        // from the file.
                        if (Pes.PIS.Trim().Equals(""))
                        {
                            errMessage = "PIS não informado! [Registro=" + Linha + "]";
                            return false;
                        }

                        if (Pes.Acao.Equals("I"))
                        {
                            // Inclusion needs name, badge and biometry flag at positions 2 to 4.
                            // Any fields past the fifth are ignored.
                            if (Registro.Length < 5)
                            {
                                errMessage = "Número de parâmetros incorreto para Inclusão de Empregados! [Registro=" + Linha + "]";
                                return false;
                            }

                            Pes.Nome = Registro[2];
                            Pes.Cracha = Registro[3];
                            // Only a value of 1 sets the flag; any other result from
                            // VerificarCampoINT leaves it false.
                            Pes.UsaBiometria = (cFormatar.VerificarCampoINT(Registro[4]) == 1);
                        }

                        Objeto = Pes;
                        break;

                    case eTipoArquivo.Empregador:
                        tbEmpregador Emp = new tbEmpregador();

                        if (Registro.Length < 6)
                        {
                            errMessage = "Número de parâmetros incorreto! [Registro=" + Linha + "]";
                            return false;
                        }

                        // The first field is a record type that must be 1; fields 1 to 5 map to
                        // document type, document number, CEI, company name and location.
                        if (cFormatar.VerificarCampoINT(Registro[0]) != 1)
                        {
                            errMessage = "Tipo de Registro com valor incorreto! [Registro=" + Linha + "]";
                            return false;
                        }

                        Emp.TipoDoc     = cFormatar.VerificarCampoINT(Registro[1]);
                        Emp.NumeroDoc   = Registro[2];
                        Emp.CEI         = Registro[3];
                        Emp.RazaoSocial = Registro[4];
                        Emp.Local       = Registro[5];

                        Objeto = Emp;
                        break;

                    case eTipoArquivo.Biometrias:
                        var Bio = new tbBiometrias();

                        if (Registro.Length < 3)
                        {
                            errMessage = "Número de parâmetros incorreto! [Registro=" + Linha + "]";
                            return false;
                        }

                        // Only 2 keeps its meaning; any other value, including unparsable text, is
                        // normalized to 1 (register).
                        Bio.Acao = cFormatar.VerificarCampoINT(Registro[0]);
                        if (Bio.Acao != 2)
                            Bio.Acao = 1;

                        Bio.PIS = Registro[1];
                        if (Bio.PIS.Trim().Equals(""))
                        {
                            errMessage = "PIS não informado! [Registro=" + Linha + "]";
                            return false;
                        }

                        // Leading and trailing commas are removed so "1,2,3," doesn't yield an
                        // empty last item that Byte.Parse would reject. A delete-only record
                        // (Acao 2) may leave the template empty.
                        var template = Registro[2].Trim().TrimEnd(',').TrimStart(',');
                        // For Acao 1 an empty template splits into one empty item, and Byte.Parse
                        // throws on it, so the line fails through the catch.
                        var reg = Bio.Acao == 2 && template.Equals("") ? new string[0] : template.Split(',');
                        // More than 512 values is rejected; fewer is accepted.
                        if (reg.Length > 512)
                        {
                            errMessage = "Template com tamanho incorreto! [Registro=" + Linha + "]";
                            return false;
                        }

                        // Shorter lists are zero-padded. Example: "10,20,30" fills bytes 0 to 2
                        // and leaves the other 509 at 0. A value above 255 makes Byte.Parse throw,
                        // failing the line.
                        Bio.Template = new byte[512];
                        for (var i = 0; i < reg.Length; i++)
                        {
                            Bio.Template[i] = Byte.Parse(reg[i]);
                        }

                        Objeto = Bio;
                        break;

                }

                // Desconhecido has no case and reaches here with true and Objeto unchanged.
                return true;
            }
            catch (Exception Error)
            {
                errMessage = Error.Message;
                
                return false;
            }
        }

        private REP.eParamSetConfig GetParametroSetConfig(string Parametro)
        {
            // Falls back to the enum's default (0), which the caller treats as "not found".
            if (String.IsNullOrEmpty(Parametro))
                return default(REP.eParamSetConfig);

            // Members are scanned in Enum.GetValues order and the first name match wins.
            foreach(REP.eParamSetConfig p in Enum.GetValues(typeof(REP.eParamSetConfig)))
            {
                if (p.ToString().ToUpper().Equals(Parametro.ToUpper().Trim()))
                {
                    return p;
                }
            }

            return default(REP.eParamSetConfig);
        }

        private string GetParametro(string[] Parametro, int posicao)
        {
            // Out-of-range positions give "" instead of throwing. For example, position 3 of a
            // three-field array gives "".
            if (posicao > Parametro.Length - 1)
            {
                return "";
            }

            // Commas are removed before trimming, and the result then goes through
            // cFormatar.VerificarCampoSTR.
            return cFormatar.VerificarCampoSTR(Parametro[posicao].Replace(",", "").Trim());
        }

        private tbEmpregador ImportarEmpregadorTXT(string Arquivo)
        {
            try
            {
                if (!File.Exists(Arquivo))
                {
                    errMessage = "Arquivo não localizado!";
                    return null;
                }

                using (StreamReader sr = new StreamReader(Arquivo, System.Text.Encoding.GetEncoding(28591)))
                {
                    if (ArquivoCorreto(eTipoArquivo.Empregador, int.Parse(sr.ReadLine())) == false)
                    {
                        return null;
                    }

                    // Only the second line is parsed; later lines are ignored. A file with only a
                    // header makes this null, and GetLinha's Split then throws inside its own
                    // catch, so null is returned with that exception's message.
                    string Linha = sr.ReadLine();
                    Object Emp = null;

                    if (!GetLinha(eTipoArquivo.Empregador, Linha, ref Emp))
                    {
                        return null;
                    }

                    return (tbEmpregador)Emp;
                }
            }
            catch (Exception Error)
            {
                errMessage = Error.Message;
                return null;
            }
        }
    }
}
