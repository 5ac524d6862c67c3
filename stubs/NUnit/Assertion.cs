// Stand-in for NUnit 2's NUnit.Framework.Assertion (not to be had here: NuGet serves NUnit 3.6 and
// later, which lack it). ActionsDb and TriggersDb rely on AssertEquals to throw unless exactly
// one row changed.
using System;

namespace NUnit.Framework
{
    public class Assertion
    {
        public static void AssertEquals(int expected, int actual)
        {
            if (expected != actual)
                throw new Exception("Expected " + expected + " but was " + actual + ".");
        }
    }
}
