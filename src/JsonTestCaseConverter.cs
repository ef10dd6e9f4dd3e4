/*
 * Picks the TestCaseBase subclass for each JSON check by which marker property the object
 * contains, falling back to a plain TestCaseBase when none is present.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using InstallVerification.TestCase;

namespace InstallVerification
{
    public class JsonTestCaseConverter : JsonCreationConverter<TestCaseBase>
    {
        protected override TestCaseBase Create(Type objectType, Newtonsoft.Json.Linq.JObject jsonObject)
        {
            // The first match wins, so an object with both FilePathBin and FilePath becomes
            // TestCaseTcNative, and ServerXMLFilePath is tested before FilePath; property names
            // are matched case-sensitively.
            if (jsonObject["FilePathBin"] != null)
            {
                return new TestCaseTcNative();
            }
            if (jsonObject["ServerXMLFilePath"] != null)
            {
                return new TestCaseServerXML();
            }
            else if (jsonObject["FilePath"] != null)
            {
                return new TestCaseFileAuthority();
            }
            else if (jsonObject["TomcatPath"] != null)
            {
                return new TestCaseTomcatVersion();
            }
            else if (jsonObject["RegKey"] != null)
            {
                return new TestCaseRegistry();
            }
            else if (jsonObject["ServiceName"] != null)
            {
                return new TestCaseServiceStatus();
            }
            else
            {
                return new TestCaseBase();
            }
        }
    }
}
