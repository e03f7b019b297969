/*
 * Appends single lines to text files in a fixed folder on the desktop. Each call opens, writes and
 * closes the file, and reports success as a bool instead of throwing.
 */
using System;
using System.IO;

namespace MsgViewer
{
	public class Log
	{
		public Log ()
		{
		}
       

        /// <summary>
        /// The path is Desktop, a fixed root folder, PRODUCTNAMEDIR, then SavingLog.txt. Append
        /// creates the file if it is missing, but the folders must already exist or the call
        /// returns false.
        /// </summary>
        public static bool WriteLog (string strMessage)
		{
			try {
				FileStream objFilestream = new FileStream (Environment.GetFolderPath (Environment.SpecialFolder.Desktop) + "/TalsaTix/" + Constants.PRODUCTNAMEDIR + "/" + "SavingLog.txt", FileMode.Append, FileAccess.Write);
				StreamWriter objStreamWriter = new StreamWriter (objFilestream);
				objStreamWriter.WriteLine (strMessage);
				objStreamWriter.Close ();
				objFilestream.Close ();
				return true;
			} catch (Exception) {
				return false;
			}
		}
        /// <summary>
        /// Same scheme as WriteLog, but each line is prefixed with the local time, and the file
        /// name is PRODUCTNAMEDIR followed by ErrorLog.txt.
        /// </summary>
        public static bool WriteErrorLog (string strMessage)
		{
			try {
                string sPath = Environment.GetFolderPath (Environment.SpecialFolder.Desktop);
				string sNewFilepath = "/TalsaTix/" + Constants.PRODUCTNAMEDIR + "/" + Constants.PRODUCTNAMEDIR + "ErrorLog.txt";
				sPath = sPath + sNewFilepath;
				FileStream objFilestream = new FileStream (sPath, FileMode.Append, FileAccess.Write);
				StreamWriter objStreamWriter = new StreamWriter (objFilestream);
				objStreamWriter.WriteLine (DateTime.Now.ToString () + " " + strMessage);
				objStreamWriter.Close ();
				objFilestream.Close ();
				return true;
			} catch (Exception) {
				return false;
			}
		}
		
	}
}
