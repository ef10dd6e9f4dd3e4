/*
 * Holds one failed check as a name, what was found, and guidance text; ToString puts these in the
 * layout MainForm looks for when colouring fail entries: a [FAIL] line, a <To Do> line, then the
 * guidance.
 */
using System;

namespace InstallVerification
{
    public class FailItem
    {
        public String Name { get; set; }
        public String Content { get; set; }
        public String Comment { get; set; }

        public FailItem()
        {
            Name = "";
            Content = "";
            Comment = "";
        }

        public FailItem(String name, String content, String comment)
        {
            Name = name;
            Content = content;
            Comment = comment;
        }

        public override String ToString()
        {
            return string.Format("[FAIL] {0} : {1}\r\n<To Do>\r\n{2}", Name, Content, Comment);
        }
    }
}
