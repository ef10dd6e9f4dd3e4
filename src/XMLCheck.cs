/*
 * Temp loads server.xml from a fixed absolute path and returns true when any direct Listener child
 * of the /Server root has className equal to the JasperListener class name.
 */
using System;
using System.Xml;


namespace InstallVerification
{
    public class XMLCheck
    {
        public static bool Temp()
        {
            bool found = false;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(@"D:\apache-tomcat-8.0.43\conf\server.xml");
                XmlNodeList nodeList = doc.SelectNodes("/Server");
                if (nodeList != null && nodeList.Count > 0)
                {
                    XmlNode node = nodeList[0];
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        if (childNode.Name.Equals("Listener"))
                        {
                            // |= keeps found true once any Listener matches. A Listener without
                            // className throws, and every exception, including a missing file,
                            // makes Temp return false.
                            found |= childNode.Attributes["className"].Value.Equals("org.apache.catalina.core.JasperListener");
                        }
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return found;
        }
    }

}
