/*
 * Writable-check case; an empty FileName makes Vertification test FilePath as a directory.
 */
using System;


namespace InstallVerification.TestCase
{
    public class TestCaseFileAuthority : TestCaseBase
    {
        public String FileName { get; set; }

        public String FilePath { get; set; }

        public bool ExpectedResult { get; set; }
    }
}
