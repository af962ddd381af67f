/*
 * Deletes the directory the program runs from by handing the work to a copy of itself in the temp
 * folder. Started without arguments, it copies its executable to the temp folder, writes a new
 * GUID token to a check file in both its own directory and the temp folder, and starts the copy
 * hidden, passing its directory and the token. Started with arguments, the copy reads and deletes
 * both check files. If it runs from the temp folder and both files held the passed token, it
 * deletes the given directory recursively, retrying while that fails. Errors are printed to the
 * console rather than thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

namespace IxnoTec
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                string tempPath = Path.GetTempPath();

                // The entry assembly's location gives the folder holding the running executable;
                // in the first run this is the directory handed to the copy.
                string currentDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                const string checkFile = "ixnotec.dat";

                // The temporary copy was started and the directory was passed
                if (args.Length > 0)
                {
                    string reqDir = args[0];
                    string token = args[1];

                    if (!Directory.Exists(reqDir))
                    {
                        Console.WriteLine($"Directory \"{reqDir}\" does not exist.");
                        return;
                    }

                    // Path.GetTempPath returns a path ending in a separator, so one is added here
                    // to let the comparison below match.
                    if (!currentDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                        currentDir += Path.DirectorySeparatorChar;

                    string productDirToken = "";
                    string tempDirToken = "";
                    string productDirCheckFile = Path.Combine(reqDir, checkFile);
                    string tempDirCheckFile = Path.Combine(tempPath, checkFile);

                    // Each check file is deleted as soon as it is read, so a token works for one
                    // run only; a missing file leaves its token empty, which cannot match the GUID
                    // passed in.
                    if (File.Exists(productDirCheckFile))
                    {
                        productDirToken = File.ReadAllText(productDirCheckFile, Encoding.UTF8);
                        File.Delete(productDirCheckFile);
                    }
                    if (File.Exists(tempDirCheckFile))
                    {
                        tempDirToken = File.ReadAllText(tempDirCheckFile, Encoding.UTF8);
                        File.Delete(tempDirCheckFile);
                    }

                    // All three conditions must hold: the copy runs from the temp folder, and the
                    // argument equals the contents of both check files.
                    if (currentDir == tempPath && token == productDirToken && token == tempDirToken)
                    {
                        int counter = 0;
                        bool isDeleted = false;
                        // The check counter++ < 30 compares before incrementing, so there are at
                        // most 30 attempts, printed as try 1 to try 30, each followed by a
                        // one-second sleep, about 30 seconds in all; early attempts can fail while
                        // files in the directory are still in use.
                        while (!isDeleted && counter++ < 30)
                        {
                            try
                            {
                                Console.WriteLine($"try {counter}");

                                // recursive delete
                                Directory.Delete(reqDir, true);

                                // Success is judged by checking the directory again rather than by
                                // the Delete call returning.
                                isDeleted = !Directory.Exists(reqDir);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                            }
                            Thread.Sleep(1000);
                        }
                    }

                }
                else
                {
                    // No dir specified. Copy exe to temp and launch it
                    if (currentDir.TrimEnd(Path.DirectorySeparatorChar) != tempPath.TrimEnd(Path.DirectorySeparatorChar))
                    {
                        string sourceFile = Assembly.GetEntryAssembly().Location;
                        string fileName = Path.GetFileName(sourceFile);
                        string copyPath = Path.Combine(tempPath, fileName);

                        Console.WriteLine($"loca: {sourceFile}");
                        Console.WriteLine($"file: {fileName}");
                        try
                        {
                            // a previous copy may still exist, so it is deleted first
                            if (File.Exists(copyPath))
                                File.Delete(copyPath);

                            // Create a copy to be launched
                            File.Copy(sourceFile, copyPath);
                            string token = Guid.NewGuid().ToString();
                            // The same token goes into both folders because the copy accepts it
                            // only when both files match.
                            File.WriteAllText(Path.Combine(currentDir, checkFile), token, Encoding.UTF8);
                            File.WriteAllText(Path.Combine(tempPath, checkFile), token, Encoding.UTF8);

                            // Launch it with current dir as first argument
                            Process p = Process.Start(new ProcessStartInfo(copyPath, $"\"{currentDir}\" \"{token}\"")
                            {
                                WindowStyle = ProcessWindowStyle.Hidden,
                                CreateNoWindow = true
                            });
                            Console.WriteLine($"PID {p.Id}");
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                    }
                    else
                    {
                        // Running from Temp with missing arguments...
                        Console.WriteLine("Directory not specified.");
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception not caught inside, such as one thrown while preparing paths, ends
                // the program with only its message printed.
                Console.WriteLine(ex.Message);
            }
        }
    }
}
