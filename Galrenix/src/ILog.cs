namespace Galrenix
{
    /// <summary>
    /// Logging sink used by the importer for warnings and skipped settings.
    /// </summary>
    public interface ILog
    {
        void Adicionar(string Mensagem);
        void Adicionar(string Mensagem, eTipoMsg Tipo);
        /// <summary>
        /// Adiciona entrada no arquivo de log
        /// </summary>
        /// <param name="Codigo">Código do evento</param>
        /// <param name="Mensagem">Uma breve descrição do evento. Campo do tipo varchar2(600)</param>
        /// <param name="Stack">Último item da pilha no método que originou o log</param>
        void Adicionar(int Codigo, string Mensagem, int Stack);
        /// <summary>
        /// Overload without an event code.
        /// </summary>
        void Adicionar(string Mensagem, int Stack);
    }
}
