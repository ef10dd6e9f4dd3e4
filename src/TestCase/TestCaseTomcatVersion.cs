/*
 * Tomcat version case: an install directory and either one version or a comma-separated list.
 */
using System;


namespace InstallVerification.TestCase
{
    public class TestCaseTomcatVersion : TestCaseBase
    {
        public String TomcatPath { get; set; }

        public String ExpectedResult { get; set; }
    }
}
