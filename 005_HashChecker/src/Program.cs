/*
 * Builds or verifies a list of MD5 digests for every file under a folder, so later changes to
 * those files can be detected. Main reads -dir, -o and -i from the command line and picks one
 * mode: -o runs GenerateHashFile, while -i or no option runs CheckHashes. Each line of the hash
 * file is "relativePath;hash", and both modes format the digest the same way, so a file written by
 * one mode compares correctly in the other.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace HashChecker
{
    class Program
    {
        static void Main(string[] args)
        {
            // Index 0 of GetCommandLineArgs is the program path, so the loop below starts at 1.
            string[] arguments = Environment.GetCommandLineArgs();
            // The default folder is the one holding the entry assembly, not the working directory.
            string directory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            string outputfile = null;
            string inputfile = null;
            // Checking stays on unless -o appears, so running with no options tries to verify a
            // hash file.
            bool checkHashes = true;
            bool generateHashFile = false;
            bool gotInput = false, gotOutput = false;

            // Each option that takes a value advances argIndex once more to skip past that value.
            for (int argIndex = 1; argIndex < arguments.Length; argIndex++)
            {
                // If an option that needs a value comes last, usage is printed before
                // arguments[argIndex + 1] could run past the array.
                if ((arguments[argIndex] == "-dir" || arguments[argIndex] == "-o" || arguments[argIndex] == "-i") && argIndex + 1 >= arguments.Length)
                {
                    Usage();
                    return;
                }
                // Options may come in any order. A repeated option overwrites the earlier value,
                // and unknown arguments are skipped silently.
                if (arguments[argIndex] == "-dir")
                {
                    directory = arguments[argIndex + 1];
                    argIndex++;
                    continue;
                }
                if (arguments[argIndex] == "-o")
                {
                    outputfile = arguments[argIndex + 1];
                    argIndex++;
                    checkHashes = false;
                    generateHashFile = true;
                    gotOutput = true;
                }
                else if (arguments[argIndex] == "-i")
                {
                    inputfile = arguments[argIndex + 1];
                    argIndex++;
                    checkHashes = true;
                    gotInput = true;
                }
            }

            // Because the loop records both flags, giving -i and -o together is caught here
            // instead of the last one winning.
            if (gotOutput && gotInput)
            {
                Console.WriteLine("Specify only either -i or -o, but not both!");
                Usage();
                return;
            }

            if (checkHashes)
            {
                if (inputfile == null)
                {
                    string[] files = Directory.GetFiles(directory, "*.hash");
                    // Only a single *.hash file is picked automatically. With zero or two or more,
                    // usage is printed, inputfile stays null and nothing is checked.
                    if (files.Length == 1)
                    {
                        inputfile = files[0];
                    }
                    else
                    {
                        Usage();
                    }
                }
                if (inputfile != null)
                {
                    CheckHashes(inputfile, directory);
                }
                    return;
            }

            if (generateHashFile)
            {
                if (outputfile != null)
                {
                    // A bare name is placed inside the scanned folder. For example, "-o list.hash
                    // -dir C:\data" writes C:\data\list.hash.
                    if (!outputfile.Contains("\\"))
                    {
                        outputfile = Path.Combine(directory, outputfile);
                    }
                    GenerateHashFile(outputfile, directory);
                }
                return;
            }

            Usage();
        }

        private static void Usage()
        {
            Console.WriteLine("\r\nUnknown Command. Usage:\r\n" +
                "-o <filename>: Generate a hash file.\r\n" +
                "-i <filename>: Check against hashes contained in <path>.\r\n" +
                "[-dir <path>]: Folder to scan. Default is current folder.\r\n" +
            "You may specify only -i OR -o, never both.");
        }

        private static void GenerateHashFile(string outputfile, string directory)
        {
            try
            {
                Console.WriteLine(string.Format("Scanning {0}.", directory));
                Console.WriteLine(string.Format("Outputfile is {0}.", outputfile));
                int count = 0;

                // Ending root with a separator lets the Replace below leave a relative path, e.g.
                // root "C:\data\" turns "C:\data\a\b.txt" into "a\b.txt".
                string root = directory + (directory.EndsWith(Path.DirectorySeparatorChar.ToString()) ? "" : Path.DirectorySeparatorChar.ToString());
                using (var md5 = MD5.Create())
                {
                    StringBuilder sb = new StringBuilder();

                    foreach (var file in Directory.EnumerateFiles(directory, "*.*", SearchOption.AllDirectories))
                    {
                        // The output file may lie inside the scanned tree. Skipping it keeps an
                        // old copy of the list from being hashed into the new one.
                        if (string.Equals(Path.GetFullPath(file), Path.GetFullPath(outputfile), StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        string hash;
                        using (var stream = File.OpenRead(file))
                        {
                            // The digest bytes become lowercase hex with no dashes, which
                            // CheckHashes expects when it compares strings.
                            hash = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
                        }
                        // Stripping root leaves the path relative to the scanned folder.
                        // CheckHashes later joins it back onto its own folder.
                        sb.AppendLine(string.Format("{0};{1}", file.Replace(root, ""), hash));
                        count++;
                    }

                    // The list is written only after every file is hashed. If any file fails to
                    // read, the catch skips this line and an existing list is left untouched.
                    File.WriteAllText(outputfile, sb.ToString());
                }

                Console.WriteLine(string.Format("Hashfile created successfully: {0} files checked.", count));
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("ERROR: Could not create the hashfile. Exception: {0}", e));
            }
        }

        private static void CheckHashes(string inputfile, string directory)
        {
            string line; string[] fields;
            string filepath = "";
            string expectedFileHash = "";
            int success = 0; int error = 0; int missing = 0;

            // Path.Combine returns inputfile unchanged when it is already rooted, as it is when it
            // comes from Directory.GetFiles.
            try
            {
                // Read the hash file line by line. For each line, split the line on ';', which will get the path of the file and its hash.
                // Check if the hash of the current file matches the expected hash of that file.
                using (StreamReader reader = new StreamReader(Path.Combine(directory, inputfile)))
                {
                    using (var md5 = MD5.Create())
                    {
                        while ((line = reader.ReadLine()) != null)
                        {
                            // fields[0] is the relative path and fields[1] the hash. A line with
                            // no ';' throws at fields[1], which jumps to the catch, ends the run
                            // and skips the summary.
                            fields = line.Split(';');
                            // A rooted path stored in the file is used as-is, because Path.Combine
                            // ignores the folder in that case.
                            filepath = Path.Combine(directory, fields[0]);
                            expectedFileHash = fields[1];

                            if (File.Exists(filepath))
                            {
                                using (var stream = File.OpenRead(filepath))
                                {
                                    var actualHash = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
                                    // The comparison is ordinal and case-sensitive, so the stored
                                    // hash must be lowercase hex as GenerateHashFile writes it.
                                    if (actualHash == expectedFileHash)
                                    {
                                        // All is fine.
                                        success++;
                                    }
                                    else
                                    {
                                        Console.WriteLine(string.Format("ERROR: Hash check failed for file: \"{0}\"", filepath));
                                        error++;
                                    }
                                }
                            }
                            else
                            {
                                // Missing files are counted apart from mismatches, so deleted
                                // files show up separately in the summary.
                                Console.WriteLine(string.Format("ERROR: Could not find file: \"{0}\"", filepath));
                                missing++;
                            }
                        }
                        // These totals are printed only when every line was read without an
                        // exception.
                        Console.WriteLine(string.Format("Success files : {0}", success));
                        Console.WriteLine(string.Format("Failed files  : {0}", error));
                        Console.WriteLine(string.Format("Missing files : {0}", missing));
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(string.Format("ERROR: An exception occured calculating and comparing checksums. Exception: {0}", e));
            }
        }
    }
}
