/*
 * Checks two static input validators: one accepts only whole numbers from zero up that fit in an
 * int, and the other rejects empty text and the "Не выбрано" placeholder.
 */
using MapCheck.Core.Framework.Helpers;

using Xunit;

namespace MapCheck.Tests.Core
{
    public class ValidateDataTests
    {
        /// <summary>
        /// "99999999999" is rejected because it exceeds the int range. Negative and decimal values
        /// fail as well.
        /// </summary>
        [Theory]
        [InlineData("0", true)]
        [InlineData("12", true)]
        [InlineData(null, false)]
        [InlineData("", false)]
        [InlineData("-1", false)]
        [InlineData("1.5", false)]
        [InlineData("два", false)]
        [InlineData("99999999999", false)]
        public void IsValideTxtOnInt_AcceptsWholeNumbersFromZero(string text, bool expected)
        {
            Assert.Equal(expected, ValidateData.IsValideTxtOnInt(text));
        }

        [Theory]
        [InlineData("Асфальт", true)]
        [InlineData(null, false)]
        [InlineData("", false)]
        [InlineData("Не выбрано", false)]
        public void IsValideSpinnerData_RejectsEmptyAndNotChosen(string text, bool expected)
        {
            Assert.Equal(expected, ValidateData.IsValideSpinnerData(text));
        }
    }
}
