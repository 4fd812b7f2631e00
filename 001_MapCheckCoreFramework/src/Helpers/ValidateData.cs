/*
 * Static checks for text input: one tests for a non-negative integer, the other tests that a
 * spinner choice is neither empty nor the placeholder NotVariables.
 */
namespace MapCheck.Core.Framework.Helpers
{
    public class ValidateData
    {
        private const string NotVariables = "Не выбрано";

        public static bool IsValideTxtOnInt(string text)
        {
            try
            {
                if (string.IsNullOrEmpty(text))
                {
                    return false;
                }

                // For example, "42" passes, "-1" and "3.5" fail, and "3000000000" fails because it
                // overflows int and TryParse returns false.
                var isNumber = int.TryParse(text, out var number);

                if (isNumber && number >= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            catch
            {
                return false;
            }
        }

        public static bool IsValideSpinnerData(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            // The match is exact and case-sensitive against the placeholder text.
            if (text == NotVariables)
            {
                return false;
            }

            return true;
        }
    }
}
