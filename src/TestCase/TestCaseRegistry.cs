/*
 * Registry test case: key, value name, and expected value, optionally split into alternatives by
 * ExpectedResultSplitChar.
 */
using System;


namespace InstallVerification.TestCase
{
    public class TestCaseRegistry : TestCaseBase
    {
        public String RegKey { get; set; }

        public String RegName { get; set; }

        public String ExpectedResult { get; set; }

        public String ExpectedResultSplitChar { get; set; }

    }
}
