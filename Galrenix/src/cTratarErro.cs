/*
 * Decides whether a device error message is one of a fixed set of known outcomes.
 */
using System;
using System.Xml.Serialization;

namespace Galrenix
{
    public static class cTratarErro
    {
        /// <summary>
        /// Returns true for the eight exact messages listed and for any message containing either
        /// of the two prefixes checked below. Every other text returns false, and a null Message
        /// throws at Contains.
        /// </summary>
        public static bool TratarErroLogMensagem(String Message)
        {
            switch (Message)
            {
                case "O empregado já atingiu o limite de biometrias por pessoa.":
                case "O empregado informado não existe no REP.":
                case "A biometria informada já existe no REP.":
                case "Os dados do Empregador são inválidos.":
                case "A Memória de Registro de Ponto (MRP) está cheia.":
                case "O REP atingiu a capacidade máxima de biometrias.":
                case "A Memória de Trabalho (MT) está cheia ou os dados do Empregado são inválidos.":
                case "A Memória de Trabalho (MT) está cheia.":
                    return true;
                default:
                    break;
            }

            // These texts carry a variable code after the fixed part, so they are matched by
            // Contains instead of exact equality.
            if (Message.Contains("Comando não implementado. Comando") || Message.Contains("Erro desconhecido. Código") )
                return true;

            return false;
        }
    }
}
