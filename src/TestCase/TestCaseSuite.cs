/*
 * One JSON suite: a name, a category that chooses the check, and its cases.
 */
namespace InstallVerification.TestCase
{
    public class TestCaseSuite
    {
        public string TestName;
        public string TestCategory;
        public TestCaseBase[] TestCases;
    }
}
