/*
 * TC native case: a registry base path plus two relative file paths whose sizes must match.
 */
namespace InstallVerification.TestCase
{
    public class TestCaseTcNative : TestCaseBase
    {
        public string RegKey { get; set; }
        public string RegName { get; set; }
        public string FilePathBin { get; set; }
        public string FilePathTomcat { get; set; }
        public string ExpectedResult { get; set; }
    }
}
