/*
 * Checks that JsonTestCaseConverter picks a TestCaseBase subclass from the marker fields a test
 * case object carries, and fills that subclass's fields from the JSON. One suite holds seven
 * objects, each carrying its own marker field. Several of them also carry FilePath, which shows
 * that FilePath beside another marker does not make them file cases.
 */
using System;

using Newtonsoft.Json;
using Xunit;

using InstallVerification.TestCase;

namespace InstallVerification.Tests
{
    public class JsonTestCaseConverterTests
    {
        [Fact]
        public void EachMarkerGivesItsTestCaseWithFieldsFilled()
        {
            // In a verbatim string, "" is one quote and \\ stays two characters, which the JSON
            // reader turns into a single backslash.
            string json = @"[{ ""TestName"": ""All"", ""TestCategory"": ""Mixed"", ""TestCases"": [
                { ""Name"": ""native"", ""RegKey"": ""K"", ""RegName"": ""N"", ""FilePathBin"": ""\\bin\\a.dll"", ""FilePathTomcat"": ""\\tomcat\\a.dll"", ""FilePath"": ""x"" },
                { ""Name"": ""xml"", ""ServerXMLFilePath"": ""\\conf\\server.xml"", ""ConnectorContent"": ""<Connector />"", ""FilePath"": ""x"" },
                { ""Name"": ""file"", ""FilePath"": ""C:\\dir"", ""FileName"": ""a.txt"", ""ExpectedResult"": true, ""Mandatory"": true },
                { ""Name"": ""tomcat"", ""TomcatPath"": ""C:\\tomcat"", ""ExpectedResult"": ""8,9"" },
                { ""Name"": ""reg"", ""RegKey"": ""HKEY_LOCAL_MACHINE\\SOFTWARE"", ""RegName"": ""Version"", ""ExpectedResultSplitChar"": ""|"" },
                { ""Name"": ""svc"", ""ServiceName"": ""postgresql"", ""ExpectedResult"": ""Running"", ""FailComment"": ""Start it."" },
                { ""Name"": ""plain"", ""Mandatory"": true }
            ] }]";

            TestCaseSuite[] suites = JsonConvert.DeserializeObject<TestCaseSuite[]>(json, new JsonTestCaseConverter());
            TestCaseBase[] cases = suites[0].TestCases;

            Assert.Equal("Mixed", suites[0].TestCategory);
            Assert.Equal("\\tomcat\\a.dll", Assert.IsType<TestCaseTcNative>(cases[0]).FilePathTomcat);
            Assert.Equal("<Connector />", Assert.IsType<TestCaseServerXML>(cases[1]).ConnectorContent);
            TestCaseFileAuthority file = Assert.IsType<TestCaseFileAuthority>(cases[2]);
            Assert.Equal("a.txt", file.FileName);
            // ExpectedResult is a bool in file cases but a string in tomcat cases, so its JSON
            // type follows the chosen subclass.
            Assert.True(file.ExpectedResult && file.Mandatory);
            Assert.Equal("8,9", Assert.IsType<TestCaseTomcatVersion>(cases[3]).ExpectedResult);
            Assert.Equal("|", Assert.IsType<TestCaseRegistry>(cases[4]).ExpectedResultSplitChar);
            Assert.Equal("Start it.", Assert.IsType<TestCaseServiceStatus>(cases[5]).FailComment);
            // IsType checks the exact type, so an object with no marker field must come out as the
            // base class itself.
            Assert.IsType<TestCaseBase>(cases[6]);
            Assert.Equal("plain", cases[6].Name);
        }
    }
}
