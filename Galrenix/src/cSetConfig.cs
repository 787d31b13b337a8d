/*
 * Holds one device configuration parameter together with the text value to send for it.
 */
using System;
using RepGalrenix;

namespace Galrenix
{
    //=============== SetConfig ===============//
    public class tbSetConfig
    {
        public REP.eParamSetConfig Parametro { get; set; }
        public String Valor { get; set; }
    }

    class cSetConfig
    {
        public cSetConfig()
        {
        }
    }
}
