/*
 * Server.xml case: a registry value supplies the base path; ConnectorContent is the exact
 * Connector markup expected.
 */
using System;


namespace InstallVerification.TestCase
{
    public class TestCaseServerXML : TestCaseBase
    {
        public String ServerXMLFilePath { get; set; }

        public String ExpectedResult { get; set; }

        public String RegKey { get; set; }

        public String RegName { get; set; }

        public String ConnectorContent { get; set; }
    }
}
