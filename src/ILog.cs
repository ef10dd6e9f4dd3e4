/*
 * Logging contract with three WriteLine forms: a blank line, plain text, or formatted text with
 * arguments.
 */
namespace InstallVerification
{
    public interface ILog
    {
        void WriteLine();
        void WriteLine(string str);
        void WriteLine(string text, params object[] args);
    }

}
