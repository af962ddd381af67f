/*
 * Verifies an installation folder against a single ".hash" manifest whose lines pair a relative
 * path with an MD5 hex digest, separated by a semicolon. IsHashCheckOK finds the manifest through
 * GetHashFilename, runs CheckHashes once, and caches the outcome in two session fields until Reset
 * clears them. Repeat calls in a session therefore return the same answer without touching the
 * disk. CheckHashes raises HashProgress with a percentage as it walks the manifest. A folder with
 * no usable manifest passes only when the check is not enforced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Velrovo.Platform.Logging;

namespace Velrovo.Platform.SelfUpdate
{
    internal class HashChecker
    {
        /// <summary>
        /// Set once the first check has run; while it is true, IsHashCheckOK returns the cached
        /// result instead of hashing again.
        /// </summary>
        private bool hashCheckDoneForThisSession;
        private bool hashCheckResultForThisSession;

        public event UpdateProgressEventHandler? HashProgress;

        protected virtual void OnHashProgress(UpdateProgressEventArgs e)
        {
            HashProgress?.Invoke(this, e);
        }

        public void Reset()
        {
            hashCheckDoneForThisSession = false;
            hashCheckResultForThisSession = false;
        }

        public string GetHashFilename(string folder)
        {
            try
            {
                if (Directory.Exists(folder))
                {
                    string[] names = Directory.GetFiles(folder, "*.hash");
                    // Exactly one match is required: zero matches, or two or more ".hash" files,
                    // yield "", which IsHashCheckOK treats as no manifest.
                    return (names.Length == 1 ? names[0] : "");
                }
                return "";
            }
            catch (Exception ex)
            {
                Log.Error("Exception caught looking up hash file existance in " + folder + ".", null, null, null, ex);
                return "";
            }
        }

        public bool IsHashCheckOK(string folder, bool enforced, UpdateProgressState stateToReport)
        {
            try
            {
                if (hashCheckDoneForThisSession) return hashCheckResultForThisSession; // valid when not set to false
                Log.Info("Starting " + (enforced ? "enforced " : "") + "hash check.");
                string hashFilename = GetHashFilename(folder);
                // The done flag is set before the result is computed, so if computing it throws,
                // later calls return the stored false until Reset.
                hashCheckDoneForThisSession = true;
                // Without a manifest, enforced=false gives true and enforced=true gives false.
                hashCheckResultForThisSession = (hashFilename != "" ? CheckHashes(hashFilename, folder, stateToReport) : !enforced);
                return hashCheckResultForThisSession;
            }
            catch (Exception ex)
            {
                Log.Error("Exception caught during hash integrity check.", null, null, null, ex);
                return false;
            }
        }

        private bool CheckHashes(string inputfile, string directory, UpdateProgressState stateToReport)
        {
            int numErrorFiles = 0;
            int numMissingFiles = 0;
            int numMissingHashes = 0;

            string path = "";
            string hash = "";
            try
            {
                string filename = "";
                string[] zeilen = File.ReadAllLines(Path.Combine(directory, inputfile));

                // Builds the folder prefix with exactly one trailing separator and strips it from
                // each enumerated full path, so the list holds paths relative to the folder;
                // folder "app" and file "app\bin\x.dll" give "bin\x.dll".
                string replacer = directory + (directory.EndsWith(Path.DirectorySeparatorChar.ToString()) ? "" : Path.DirectorySeparatorChar.ToString());
                List<string> allFiles = Directory.EnumerateFiles(directory, "*.*", SearchOption.AllDirectories).Where(s => s != inputfile).Select(s => s.Replace(replacer, "")).ToList();

                OnHashProgress(new UpdateProgressEventArgs(stateToReport, 0, false));

                using (MD5 md5 = MD5.Create())
                {
                    for (int i = 0; i < zeilen.Length; i++)
                    {
                        string zeile = zeilen[i].Trim();
                        if (zeile != "")
                        { //skip possible empty lines
                            string[] parts = zeile.Split(';');
                            // Manifest entries may use backslashes; converting them to the
                            // platform separator lets them match the relative list, and each
                            // matched entry is removed so only files absent from the manifest
                            // remain.
                            filename = parts[0].Replace('\\', Path.DirectorySeparatorChar);
                            if (allFiles.Contains(filename))
                            {
                                allFiles.Remove(filename);
                            }
                            path = Path.Combine(directory, parts[0]);
                            // A non-empty line without a semicolon makes parts[1] throw, which
                            // lands in the catch and fails the whole check.
                            hash = parts[1];
                            if (File.Exists(path))
                            {
                                using (var stream = File.OpenRead(path))
                                {
                                    // The digest is formatted as lowercase hex without dashes and
                                    // compared case-sensitively, so the manifest must store
                                    // lowercase digests.
                                    if (BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant() != hash)
                                    {
                                        Log.Error("Hash check error: Hash check failed for file: \"" + path + "\"");
                                        numErrorFiles++;
                                        // The loop stops at the first mismatch or missing file;
                                        // later manifest lines are not examined.
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                Log.Error("Hash check error: Could not find file: \"" + path + "\"");
                                numMissingFiles++;
                                break;
                            }
                        }
                        // Progress counts every line, blank ones included; with 4 lines the events
                        // report 25, 50, 75 and 100.
                        int percent = (int)((i + 1) * 100d / zeilen.Length);
                        OnHashProgress(new UpdateProgressEventArgs(stateToReport, percent, false));
                    } //END FOR loop

                    if (allFiles.Count > 0)
                    {
                        Log.Error($"Hash check error: There are {allFiles.Count} files in the installation folder that have no hash entry.");
                        numMissingHashes += allFiles.Count;
                    }

                    // Any hash mismatch, missing file or unlisted extra file makes the result
                    // false.
                    bool success = (numErrorFiles + numMissingFiles + numMissingHashes == 0);
                    Log.Info($"Hash check completed: Success={success}.");
                    return success;
                } //END using (MD5 md5 = MD5.Create() ...
            }
            catch (Exception ex)
            {
                Log.Error("Exception caught during hash integrity check of \"" + path + "\".", null, null, null, ex);
                return false;
            }
        }
    }
}
