/*
 * Reads a text file line by line, turning each line into a logItem; Open must be called before
 * Read or Close, and the file stays open until Close.
 */
using System.IO;

namespace ZALLETIA.Products.Platform.Forms
{
    public class LogReader
    {
        private StreamReader streamReader;
        private string path;

        public LogReader(string inpath)
        {
            path = inpath;
        }
        public void Open()
        {
            streamReader = File.OpenText(path);
            
        }
        public void Close()
        {
            streamReader.Close();
        }
        public logItem Read()
        {
            string s = streamReader.ReadLine();
            logItem logItm = null;
            // ReadLine returns null only at end of file, so Read then returns null.
            if (s != null)
            {
                logItm = new logItem(s );
            }
            return logItm;
        }
    }
}
