/*
 * Message severity levels passed to ILog, and a biometric model enumeration.
 */
namespace Galrenix
{
    public enum eTipoMsg { INFO = 1, AVISO = 2, ERRO = 3 };
    public enum eBioModelo { Nenhum = 0, Suprema = 1, Rep1000Bio = 99 };
}
