/*
 * Joins any number of path parts from left to right with Path.Combine and logs whether the result
 * names an existing file; at least one part is required.
 */
using UnityEngine;
using System.IO;


namespace dorrono.unity.Lib{
    public class PathHelper {
        public static string Combine(params string[] parts) {
            string path = parts[0];

            for (int i = 1, c = parts.Length; i < c; i++) {
                path = Path.Combine(path, parts[i]);
            }

            Debug.Log("### " + path + " Exists " + (File.Exists(path) ? "true" : "false"));

            return path;
        }
    }

}
