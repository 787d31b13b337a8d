/*
 * Holds one person's data as cPessoas reads and writes it, with the PIS kept zero-padded to 12
 * characters.
 */
namespace Galrenix
{
    public class tbPessoas
    {
        private string _PIS;
        public string PIS
        {
            get { return _PIS; }
            // Pads with zeros to 12 characters; a null value throws.
            set { _PIS = value.ToString().PadLeft(12, '0'); }
        }
        public string Nome { get; set; }
        public string Cracha { get; set; }
        public string Acao { get; set; }
        public bool UsaBiometria { get; set; }
    }
}
