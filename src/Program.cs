/*
 * Prints each .c file in a folder, and its same-named .h file if present, as the name padded to 30
 * characters followed by the last dated entry from the file's History block. Main picks the
 * folder, then calls GetLatestVersion once per file. The program waits for a key before it exits.
 */
namespace ListVersions
{
    using System;
    using System.IO;
    using System.Reflection;

    internal class Program
    {
        #region Public Methods
        public static string GetLatestVersion(string FileName)
        {
            string Version = "";

            string[] Lines = File.ReadAllLines(FileName);

            bool History = false;

            foreach (string Line in Lines)
            {
                // "History:" is checked first, so a line that holds both markers opens the block.
                if (Line.Contains("History:"))
                {
                    History = true;
                }
                else
                {
                    if (Line.Contains("**/"))
                    {
                        History = false;
                    }
                    else
                    {
                        if (History)
                        {
                            string[] Strings = Line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                            if (Strings.Length > 4 && Strings[1].Equals("-") && Strings[2].StartsWith("20"))
                            {
                                Version = Strings[2] + " - " + Strings[3];
                            }
                        }
                    }
                }
            }
            return Version;
        }

        public static void Main(string[] args)
        {
            string FolderName = "";

            if (args.Length > 0)
            {
                FolderName = args[0];
            }

            // A missing or nonexistent folder argument falls back to the folder of the running
            // assembly.
            if (string.IsNullOrEmpty(FolderName) || Directory.Exists(FolderName) == false)
            {
                FileInfo DllFile = new FileInfo(Assembly.GetExecutingAssembly().Location);
                FolderName = DllFile.Directory.FullName;
            }
            DirectoryInfo Folder = new DirectoryInfo(FolderName);
            FileInfo[] CFiles = Folder.GetFiles("*.c", SearchOption.TopDirectoryOnly);
            foreach (FileInfo CFile in CFiles)
            {
                string FileName = CFile.Name;
                FileName = FileName.PadRight(30, ' ');
                string Version = GetLatestVersion(CFile.FullName);

                Console.Write(FileName);
                Console.WriteLine(Version);

                // Cutting the last two characters removes ".c", so "util.c" is paired with
                // "util.h" in the same folder.
                if (File.Exists(CFile.FullName.Substring(0, CFile.FullName.Length - 2) + ".h"))
                {
                    FileName = CFile.Name.Substring(0, CFile.Name.Length - 2) + ".h";
                    FileName = FileName.PadRight(30, ' ');
                    Version = GetLatestVersion(CFile.FullName.Substring(0, CFile.FullName.Length - 2) + ".h");

                    Console.Write(FileName);
                    Console.WriteLine(Version);
                }
            }
            Console.WriteLine("\r\nPress key to continue...");
            Console.ReadKey();
        }
        #endregion Public Methods
    }
}
