/*
 * Exit codes returned to the installer: 0 when every check passes, 1 when a check failed, 2 when
 * the run throws, 3 for a wrong argument count, and 9 when the user cancels.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using InstallVerification.TestCase;


namespace InstallVerification
{
    public enum StatusCheckExitCode
    {
        Success = 0,        //Success
        HaveFailItem = 1,   //at least 1 fail
        NoJson = 2,         //no json file
        MissingArgument = 3,    //missing argument
        Exception = 2,      //exception
        Cancel = 9,     //user canceled

    }
}
