/*
 * Collects paths of existing files and deletes them later in one pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Services
{
    public static class FileRemovalService
    {
        public static List<string> FilesToRemove { get; private set; } = new List<string>();

        public static void QueueFileForDeletion(string filePath)
        {
            // Empty, missing or already queued paths are skipped; duplicates are found by exact
            // string match.
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath) && !FilesToRemove.Contains(filePath))
            {
                FilesToRemove.Add(filePath);
            }
        }

        public static void ProcessQueued()
        {
            // The list is not cleared, so a later call walks the same paths again; files already
            // gone are skipped and delete errors are ignored.
            foreach (string file in FilesToRemove)
            {
                if (File.Exists(file))
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception) { }
                }
            }
        }
    }
}
