using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace ET9300Utilities.SystemFunctions
{
    /// <summary>
    /// helper class to manage relative paths
    /// </summary>
    public class Path
    {
        /// <summary>
        /// Gets the absolute path to the file specified
        /// </summary>
        /// <param name="ReferencePath">string: the path that relative paths are based on</param>
        /// <param name="path1">string: the first part of the path</param>
        /// <param name="filename">string: the second part of the path to be appended to the first</param>
        /// <param name="altDir">string: the alternative path in case filename is not found</param>
        /// <returns>string: the absolute path and filename specified, taking into account relative paths</returns>
        public static string GetAbsoluteFilePath(string ReferencePath, string path1, string filename, string altDir)
        {
            // A direct combination of path1 and filename is tried first; any exception from the
            // existence check is ignored so the fallbacks below still run.
            string ret = System.IO.Path.Combine(path1, filename);
            bool fileExists = false;
            try
            {
                if (System.IO.File.Exists(ret))
                {
                    return ret;
                }
            }
            catch { }

            if (!string.IsNullOrEmpty(path1))
            {
                // A single leading backslash is dropped so the path is treated as relative to
                // ReferencePath instead of the drive root.
                if (path1.StartsWith("\\"))
                {
                    path1 = path1.Substring(1);
                }

                if (!System.IO.Path.IsPathRooted(path1))
                {
                    // Rooted paths keep the first combination; only relative ones are rebased onto
                    // ReferencePath.
                    ret = System.IO.Path.GetFullPath(System.IO.Path.Combine(ReferencePath, path1, filename));
                }
            }

            try
            {
                fileExists = System.IO.File.Exists(ret);
            }
            catch
            {
                fileExists = false;
            }

            if (!fileExists)
            {
                // now check for environment variables in the format $(VAR)
                foreach (Match m in Regex.Matches(ret, "\\$\\((?<Variable>.*?)\\)"))
                {
                    if (m.Success)
                    {
                        string variable = Environment.GetEnvironmentVariable(m.Groups["Variable"].Value);
                        if (!string.IsNullOrEmpty(variable))
                        {
                            // Every occurrence of this variable in the path is replaced by its
                            // value.
                            ret = ret.Replace(m.Value, variable);
                        }
                    }
                }

                try
                {
                    fileExists = System.IO.File.Exists(ret);
                }
                catch
                {
                    fileExists = false;
                }

                if (!fileExists)
                {
                    string[] dirs;

                    // As a last resort the path is searched again from its root, letting each path
                    // segment act as a directory search pattern; a path without a root is not
                    // searched.
                    string root = System.IO.Path.GetPathRoot(ret);
                    dirs = string.IsNullOrEmpty(root) ? null : GetFilePath(root, ret.Replace(root, ""));
                    if (dirs != null && dirs.Length == 1)
                    {
                        // A single hit is taken as the file even if it lies elsewhere than the
                        // requested path.
                        ret = dirs[0];
                    }
                    else if (dirs != null && dirs.Length > 1)
                    {
                        // With several hits, the first one under altDir wins.
                        if (!string.IsNullOrEmpty(altDir))
                        {
                            for (int i = 0; i < dirs.Length; i++)
                            {
                                if (dirs[i].StartsWith(altDir))
                                {
                                    return dirs[i];
                                }
                            }
                        }
                        // When no hit lies under altDir, the file is looked for directly in
                        // altDir.
                        ret = altDir + "\\" + System.IO.Path.GetFileName(ret);
                        try
                        {
                            if (System.IO.File.Exists(ret))
                            {
                                return ret;
                            }
                        }
                        catch { }
                    }

                    try
                    {
                        fileExists = System.IO.File.Exists(ret);
                    }
                    catch
                    {
                        fileExists = false;
                    }
                    if (!fileExists)
                    {
                        // An empty string, not null, signals that no candidate file was found.
                        ret = string.Empty;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets the absolute path that is being referenced in the filenames
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetAbsolutePath(string referencePath, string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                if (path.StartsWith("\\"))
                {
                    path = path.Substring(1);
                }

                if (!System.IO.Path.IsPathRooted(path))
                {
                    // Decides whether referencePath is itself the base directory or a file whose
                    // directory is the base.
                    if (IsPathDirectory(referencePath))
                    {
                        path = System.IO.Path.GetFullPath(System.IO.Path.Combine(referencePath, path));
                    }
                    else
                    {
                        path = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(referencePath), path));
                    }
                }
            }
            return path;
        }

        private static bool IsPathDirectory(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            path = path.Trim();

            // Real file system entries decide first; the naming rules below only apply to paths
            // that do not exist.
            if (System.IO.Directory.Exists(path))
                return true;

            if (System.IO.File.Exists(path))
                return false;
            // neither file nor directory exists. guess intention

            // if has trailing slash then it's a directory
            if (new string[2] { "\\", "/" }.Any(x => path.EndsWith(x)))
                return true; // ends with slash

            // if has extension then its a file; directory otherwise
            return string.IsNullOrWhiteSpace(System.IO.Path.GetExtension(path));
        }

        /// <summary>
        /// Gets the absolute path that is being referenced in the filenames
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetAbsolutePath(string path)
        {
            // Relative paths are resolved against the process working directory at the time of the
            // call.
            return GetAbsolutePath(Environment.CurrentDirectory, path);
        }

        /// <summary>
        /// Gets the filenames and their paths below the directory that match the sub path
        /// </summary>
        /// <param name="CurDir">string: the directory to be scanned</param>
        /// <param name="SubPath">string: the path that to be searched</param>
        /// <returns>string[]: the array of path/filename found</returns>
        private static string[] GetFilePath(string CurDir, string SubPath)
        {
            List<string> ret = new List<string>();
            // Only backslash separates segments; forward slashes stay inside a segment.
            string[] parts = SubPath.Split(new char[] { '\\' });
            for (int i = 0; i < parts.Length; i++)
            {
                string[] dirs;
                string segment = parts[i];
                dirs = System.IO.Directory.GetDirectories(CurDir, segment, System.IO.SearchOption.TopDirectoryOnly);
                for (int j = 0; j < dirs.Length; j++)
                {
                    // Each matching subdirectory is searched with the current segment and its
                    // following backslash removed from the start of the remaining path.
                    ret.AddRange(GetFilePath(dirs[j] + "\\", SubPath.StartsWith(segment + "\\") ? SubPath.Substring(segment.Length + 1) : SubPath));
                }
                try
                {
                    if (System.IO.File.Exists(CurDir + segment))
                    {
                        ret.Add(CurDir + segment);
                        return ret.ToArray();
                    }
                }
                catch { }
                // Returns after the first segment, so the loop body runs at most once and deeper
                // segments are handled only by the recursion.
                return ret.ToArray();
            }
            return ret.ToArray();
        }
    }
}
