/*
 * Pairs an information name with its value and renders it as "name = value"; the parameterless
 * constructor starts both as empty strings.
 */
using System;

namespace InstallVerification
{
    public class InfoItem
    {
        public String Name { get; set; }
        public String Value { get; set; }

        public InfoItem()
        {
            Name = "";
            Value = "";
        }

        public InfoItem(String name, String value)
        {
            Name = name;
            Value = value;
        }

        public override String ToString()
        {
            return String.Format("{0} = {1}", Name, Value);
        }
    }
}
