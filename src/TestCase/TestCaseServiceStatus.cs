/*
 * Service test case: a Windows service name and its expected status, compared case-insensitively.
 */
using System;


namespace InstallVerification.TestCase
{
    public class TestCaseServiceStatus : TestCaseBase
    {
        public String ServiceName { get; set; }

        public String ExpectedResult { get; set; }
    }
}
