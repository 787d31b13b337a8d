/*
 * Integer status constants from BANCO (0) through NULL (4).
 */
namespace Galrenix
{
    public static class cStatus
    {
        public const int BANCO = 0;
        public const int NOVO = 1;
        public const int ALTERADO = 2;
        public const int EXCLUIDO = 3;
        public const int NULL = 4;
    }
}
