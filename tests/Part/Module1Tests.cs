/*
 * Checks three helpers of Module1 against hand-worked values: date conversion, span to whole
 * minutes, and a pointer min.
 */
using Xunit;

namespace Tests.Part
{
    // Only the fragment's date and min helpers are safe on 64 bits: the rest cut pointers to 32.
    public unsafe class Module1Tests
    {
        [Fact]
        public void NegativeOleDatesAreMirroredSoTimeRunsForward()
        {
            // A non-negative date passes through unchanged. -1.25 keeps its day -1 but counts its
            // quarter-day fraction forward: -1 + 0.25 = -0.75.
            Assert.Equal(2.5, Module1.COleDateTime_DoubleFromDate(2.5));
            Assert.Equal(-0.75, Module1.COleDateTime_DoubleFromDate(-1.25));
        }

        [Fact]
        public void SpansCountWholeMinutesAfterHalfASecondIsAdded()
        {
            double span = 0.5;
            // Half a day is 720 minutes. 59.6 s plus 0.5 s is 60.1 s, one minute. -150 s plus 0.5
            // s is -149.5 s, which truncates toward zero to -2.
            Assert.Equal(720, Module1.COleDateTimeSpan_GetTotalMinutes((Module1.ATL.COleDateTimeSpan*)&span));
            span = 59.6 / 86400;
            Assert.Equal(1, Module1.COleDateTimeSpan_GetTotalMinutes((Module1.ATL.COleDateTimeSpan*)&span));
            span = -2.5 / 1440;
            Assert.Equal(-2, Module1.COleDateTimeSpan_GetTotalMinutes((Module1.ATL.COleDateTimeSpan*)&span));
        }

        [Fact]
        public void MinReturnsTheFirstWhenEqual()
        {
            int a = 4, b = 4, c = 3;
            // Pointers are compared, so on a tie the result must be a's own address.
            Assert.True(Module1.SSMIN(&a, &b) == &a);
            Assert.True(Module1.SSMIN(&a, &c) == &c);
        }
    }
}
