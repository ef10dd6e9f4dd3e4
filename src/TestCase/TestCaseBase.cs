/*
 * Fields every test case shares: its name, its failure text, and whether a failure counts.
 */
using System;


namespace InstallVerification.TestCase
{
    public class TestCaseBase
    {
        public String Name { get; set; }

        public String FailComment { get; set; }

        public bool Mandatory { get; set; }
    }
}
