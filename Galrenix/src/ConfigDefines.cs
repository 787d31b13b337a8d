/*
 * String constants used as configuration key names; each value equals its constant's name except
 * CONFIG_LEITOR, whose value differs.
 */
namespace Galrenix
{
    public static class ConfigDefines
    {
        public const string CONFIG_BIOMETRIA = "CONFIG_BIOMETRIA";
        public const string CONFIG_LEITOR = "CONFIG_LEITORAPOIO";
        public const string BIO_MODELO = "BIO_MODELO";
        public const string LEI_MODELO = "LEI_MODELO";
        public const string VERSAO_BD = "VERSAO_BD";
        public const string TIPO_SISTEMA = "TIPO_SISTEMA";
    }
}
