using System;
using System.Text;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Globalization;

namespace Galrenix
{
	/// <summary>
	/// Shared formatting helpers; the VerificarCampo methods never throw, they store the caught
	/// exception in ErrorException and return a default instead.
	/// </summary>
	public static class cFormatar
	{
		/// <summary>
		/// Static and shared by every caller, so it holds only the most recent failure and is never
		/// cleared on success.
		/// </summary>
		public static Exception ErrorException { get; set; }

		#region VerificarCampo...
		/// <summary>
		/// DBNull gives null; a value that is not a byte array is caught and also gives null.
		/// </summary>
		public static byte [] VerificarCampoBYTEARRAY(object obj)
		{
			try
			{
				if (obj != System.DBNull.Value) {
					return (byte [])obj;
				}
				return null;
			}
			catch (Exception ex)
			{
				ErrorException = ex;
				return null;
			}
		}

		/// <summary>
		/// DBNull and unparsable text both give 0, so a stored zero cannot be told apart from a
		/// failure.
		/// </summary>
		public static int VerificarCampoINT(object obj)
		{
			try
			{
				if (obj != System.DBNull.Value) {
					return int.Parse(obj.ToString());
				}
				return 0;
			}
			catch (Exception ex)
			{
				ErrorException = ex;
				return 0;
			}
		}

		public static long VerificarCampoINT64(object obj)
		{
			try
			{
				if (obj != System.DBNull.Value) {
					return long.Parse(obj.ToString());
				}
				return 0;
			}
			catch (Exception ex)
			{
				ErrorException = ex;
				return 0;
			}
		}

		/// <summary>
		/// DBNull gives an empty string rather than null.
		/// </summary>
		public static string VerificarCampoSTR(object obj)
		{
			try
			{
				if (obj != System.DBNull.Value) {
					return obj.ToString();
				}
				return "";
			}
			catch (Exception ex)
			{
				ErrorException = ex;
				return "";
			}
		}

		/// <summary>
		/// Parses the text form, so only "True"/"False" in any case succeed; a numeric 1 or 0 fails
		/// and yields false.
		/// </summary>
		public static bool VerificarCampoBOOL(object obj)
		{
			try
			{
				if (obj != System.DBNull.Value) {
					return bool.Parse(obj.ToString());
				}
				return false;
			}
			catch (Exception ex)
			{
				ErrorException = ex;
				return false;
			}
		}
		#endregion

		#region Aspa, FormatarData..., RemoverAcentos

		/// <summary>
		/// Wraps the value in single quotes and doubles any embedded quote, e.g. O'Neil becomes
		/// 'O''Neil'.
		/// </summary>
		public static string Aspa(object campo)
		{
			// Tentar conversão
			string strAux = null;
			
			// Verificar campo
			if ((campo is string)) {
				strAux = (string)campo;
			} else {
				// A null campo throws here; there is no catch in this method.
				strAux = campo.ToString();
			}

			// Retornar valor
			return "'" + strAux.Replace("'", "''") + "'";

		}

        /// <summary>
        /// Formatar DATA E HORA no formato DD/MM/AA - HH:MM onde - será um caracter que varia dependendo do segundo
        /// </summary>
        public static string FormatarDataHora_ParaDisplay(System.DateTime data)
        {
            string strCaracter = "-";

            // The separator cycles with the second (0 gives "-", 1 gives "+", 2 gives "*"), so a
            // display refreshed every second visibly changes.
            switch (data.Second % 3)
            {
                case 0:
                    strCaracter = "-";
                    break;
                case 1:
                    strCaracter = "+";
                    break;
                case 2:
                    strCaracter = "*";
                    break;
            }

            // Two-digit year comes from characters 2 and 3 of the year, e.g. 2023 gives "23"; this
            // assumes a four-digit year.
            return data.Day.ToString().PadLeft(2, '0') + "/" + data.Month.ToString().PadLeft(2, '0') + "/" + data.Year.ToString().Substring(2, 2) + " " + strCaracter
                + " " + data.Hour.ToString().PadLeft(2, '0') + ":" + data.Minute.ToString().PadLeft(2, '0');
        }

		///<summary>
		///Convert a string no formato yyyymmdd em DateTime
		///</summary>
		public static System.DateTime CharToDate(string Data)
		{
			// Expects yyyymmdd; any parse or range failure, including null or a short string,
			// falls back to 1990-01-01 instead of throwing.
			try
			{
				int iAno = int.Parse(Data.Substring(0, 4));
				int iMes = int.Parse(Data.Substring(4, 2));
				int iDia = int.Parse(Data.Substring(6, 2));
				System.DateTime Retorno = new DateTime(iAno, iMes, iDia);
				return Retorno;
			}
			catch (Exception)
			{
                return new DateTime(1990, 1, 1);
			}
		}

		// A função abaixo será usada para formatar uma data no formato yyyymmdd, ou 20010221
		public static string FormatarDataAAAAMMDD()
		{
			return FormatarDataAAAAMMDD(DateTime.Now);
		}

		// A função abaixo será usada para formatar uma data no formato yyyymmdd, ou 20010221
		// convertendo um campo
		public static string FormatarDataAAAAMMDD(object campo)
		{
			// Verificar o tipo
			if (campo is string) {
				string strAux = (string)campo;
				// Only the length is checked; positions 0-1, 3-4 and 6-9 are taken as DD, MM and
				// AAAA, e.g. "21/02/2001" gives "20010221".
				if (strAux.Length != 10) {
					throw new Exception("Data no formato errado! Utilize String no formato DD/MM/AAAA");
				}

				// Retornar campo formatado
				return strAux.Substring(6, 4) + strAux.Substring(3, 2) + strAux.Substring(0, 2);

			} else if ((campo is DateTime)) {
				DateTime dtAux = (DateTime)campo;
				// The year is not padded, so years below 1000 give fewer than eight characters.
				return dtAux.Year.ToString() + dtAux.Month.ToString().PadLeft(2, '0') + dtAux.Day.ToString().PadLeft(2, '0');
			} else {
				throw new Exception("Tipo da variável informada não reconhecido. Utilize String no formato DD/MM/AAAA ou uma variável do tipo DateTime!");
			}
		}

		// Esta função será usada para formatar uma string de data no formato DD/MM/AAAA ou DD.MM.AAAA
		public static string FormatarDataDDMMAAAA(string Separador)
		{
			System.DateTime Dt = System.DateTime.Now;
			// Argument 3 is the separator, reused between fields; a null or empty separator gives
			// DDMMAAAA.
			return string.Format("{0:00}{3}{1:00}{3}{2:0000}", Dt.Day, Dt.Month, Dt.Year, Separador);
		}

		// Esta função será usada para formatar uma string de data no formato HH:MM:SS e sem separador usar "" ou null
		public static string FormatarHoraHHMMSS()
		{
			return FormatarHoraHHMMSS(DateTime.Now, "");
		}

		// Esta função será usada para formatar uma string de data no formato HH:MM:SS
		public static string FormatarHoraHHMMSS(string Separador)
		{
			return FormatarHoraHHMMSS(DateTime.Now, Separador);
		}

		// Esta função será usada para formatar uma string de data no formato HH:MM:SS
		public static string FormatarHoraHHMMSS(object Campo, string Separador)
		{
			// Verificar o tipo
			if (Campo is string) {
				string strAux = (string)Campo;
				// Only the length is checked; positions 0-1, 3-4 and 6-7 are used, so any single
				// separator character is accepted.
				if (strAux.Length != 8) {
					throw new Exception("Hora no formato errado! Utilize String no formato HH:MM:SS");
				}

				// Retornar campo formatado
				return string.Format("{0:00}{3}{1:00}{3}{2:00}", strAux.Substring(0, 2), strAux.Substring(3, 2), strAux.Substring(6, 2), Separador);

			} else if ((Campo is DateTime)) {
				DateTime dtAux = (DateTime)Campo;
				return string.Format("{0:00}{3}{1:00}{3}{2:00}", dtAux.Hour, dtAux.Minute, dtAux.Second, Separador);
			} else {
				throw new Exception("Tipo da variável informada não reconhecido. Utilize String no formato HH:MM:SS ou uma variável do tipo DateTime!");
			}
		}

        /// <summary>
        /// Remove os acentos de uma string, mas mantém os demais caracteres sem alteração
        /// </summary>
        public static string RemoverAcentos(string texto)
        {
            string normalizedString = null;
            StringBuilder stringBuilder = new StringBuilder();

            // FormD splits accented letters into a base letter plus combining marks, which the
            // loop then drops, e.g. "ção" becomes "cao".
            normalizedString = texto.Normalize(System.Text.NormalizationForm.FormD);

            for (int i = 0; i < normalizedString.Length; i++)
            {
                Char c = normalizedString[i];
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    stringBuilder.Append(c);
            }

            return stringBuilder.ToString();
        }

		#endregion



	}
}
