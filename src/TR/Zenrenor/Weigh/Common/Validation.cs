using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace TR.Zenrenor.Weigh.Common
{
    public class Validation
    {
        /// <summary>
        /// Validation to ensure that two dates are OK
        /// </summary>
        /// <param name="date1"></param>
        /// <param name="date2"></param>
        /// <returns></returns>
        public static bool ValidRangeDate(string date1, string date2)
        {
            var result = true;

            if (date1 == "")
            {
                result = false;
            }
            else if (date2 == "")
            {
                result = false;
            }
            else if ((DateTime.Parse(date2, System.Globalization.CultureInfo.InvariantCulture)) < (DateTime.Parse(date1, System.Globalization.CultureInfo.InvariantCulture)))
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Validation of login 
        /// </summary>
        /// <param name="vEmail"></param>
        /// <param name="vPassword"></param>
        /// <returns></returns>
        public static bool ValidLogin(string vEmail, string vPassword)
        {
            var result = true;

            // Null inputs are not caught by these empty-string checks and fail later inside the
            // regex.
            if (vEmail == "")
            {
                result = false;
            }
            else if (!EmailIsValid(vEmail))
            {
                result = false;
            }
            else if (vPassword == "")
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Account validation
        /// </summary>
        /// <param name="vName"></param>
        /// <param name="vEmail"></param>
        /// <param name="vPassword"></param>
        /// <param name="vConfirmPassword"></param>
        /// <param name="idUserProfile"></param>
        /// <returns></returns>
        public static bool ValidAccount(string vName, string vEmail, string vPassword, string vConfirmPassword, int idUserProfile)
        {
            var result = true;

            if (vName == "")
            {
                result = false;
            }
            else if (vEmail == "")
            {
                result = false;
            }
            else if (!EmailIsValid(vEmail))
            {
                result = false;
            }
            else if (vPassword == "")
            {
                result = false;
            }
            else if (vConfirmPassword == "")
            {
                result = false;
            }
            else if (vPassword != vConfirmPassword)
            {
                result = false;
            }
            else if(idUserProfile == 0)
            {
                result = false;
            }
            return result;
        }


        /// <summary>
        /// Password recovery validation
        /// </summary>
        /// <param name="vEmail"></param>
        /// <returns></returns>
        public static bool ValidSendPassword(string vEmail)
        {
            var result = true;

            if (vEmail == "")
            {
                result = false;
            }
            else if (!EmailIsValid(vEmail))
            {
                result = false;
            }
        
            return result;
        }


        public static bool EmailIsValid(string email)
        {
            string expression;
            expression = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";
            // The regex has no anchors, so IsMatch alone would accept text around an address.
            if (Regex.IsMatch(email, expression))
            {
                // Removing every match must leave nothing, which rejects leftover characters such
                // as spaces; two addresses run together can still pass.
                if (Regex.Replace(email, expression, String.Empty).Length == 0)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        ///  Password = Contain numbers and capital letters and more than 8 characters
        /// </summary>
        /// <param name="password"></param>
        /// <returns></returns>
        public static bool PasswordIsValid(string password)
        {
            Regex regexNumbers = new Regex("[0-9]+");
            Regex regexUpperCase = new Regex("[A-Z]+");
            // Eight or more characters of any kind; the doc comment says "more than 8", but
            // exactly 8 passes.
            Regex regexMinimumCharacters = new Regex(".{8,}");

            return regexNumbers.IsMatch(password) && regexUpperCase.IsMatch(password) && regexMinimumCharacters.IsMatch(password);
        }

        /// <summary>
        /// has number function
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool hasNumber(string value)
        {
            Regex regexNumbers = new Regex("[0-9]+");

            return regexNumbers.IsMatch(value);
        }

        /// <summary>
        /// has upper case function
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool hasUpperChar(string value)
        {
            Regex regexUpperCase = new Regex("[A-Z]+");

            return regexUpperCase.IsMatch(value);
        }

        /// <summary>
        /// has minimum characters function
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool hasMinimum8Chars(string value)
        {
            Regex regexMinimumCharacters = new Regex(".{8,}");

            return regexMinimumCharacters.IsMatch(value);
        }

        /// <summary>
        /// Validation to create Transaction
        /// </summary>
        /// <param name="cbxCodeSelectedIndex"></param>
        /// <param name="cbxTareSelectedIndex"></param>
        /// <param name="iPieces"></param>
        /// <returns></returns>
        public static bool CreateTransaction(int cbxCodeSelectedIndex, int cbxTareSelectedIndex, int iPieces)
        {
            var result = true;

            // -1 is the combo box value for no selection.
            if (cbxCodeSelectedIndex == -1)
            {
                result = false;
            }
            else if (cbxTareSelectedIndex == -1)
            {
                result = false;
            }
            else if (iPieces < 0)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// GoTo Product Detail
        /// </summary>
        /// <param name="cbxCodeSelectedIndex"></param>
        /// <returns></returns>
        public static bool GoToProductDetail(int cbxCodeSelectedIndex)
        {
            var result = true;

            if (cbxCodeSelectedIndex == -1)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Create tare
        /// </summary>
        /// <param name="vDescription"></param>
        /// <param name="fTare"></param>
        /// <param name="vSize"></param>
        /// <param name="cbxMaterialTypeSelectedIndex"></param>
        /// <returns></returns>
        public static bool CreateTare(string vDescription, string fTare, string vSize, int cbxMaterialTypeSelectedIndex)
        {
            var result = true;

            if (vDescription == "")
            {
                result = false;
            }
            else if (fTare == "")
            {
                result = false;
            }
            else if (vSize == "")
            {
                result = false;
            }
            else if (cbxMaterialTypeSelectedIndex == -1)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Create a md5 hash
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string CreateMD5(string input)
        {
            // Use input string to calculate MD5 hash
            using (MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                // UTF-8 keeps each non-ASCII character apart and gives the same bytes as ASCII for
                // every ASCII password, so hashes already stored still match.
                byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);

                #pragma warning disable SYSLIB0021

                byte[] hashBytes = md5.ComputeHash(inputBytes);

                #pragma warning restore SYSLIB0021


                // Convert the byte array to hexadecimal string
                return Convert.ToHexString(hashBytes).ToLower();
            }
        }
    }
}
