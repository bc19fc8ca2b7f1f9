/*
 * Rewrites a text file: reads it whole as UTF-8, applies every dictionary replacement, then writes
 * the result to another path, overwriting any existing file.
 */
using UnityEngine;
using System.IO;
using System.Text;

using System;
using System.Collections.Generic;
using UnityEngine.Events;




public class BmsFileUtil : MonoBehaviour
{

    static void ReplaceWord(string path_in, string path_out, Dictionary<string, string> dic)
    {
        StreamReader sr;
        StreamWriter sw;

        sr = new StreamReader(path_in, Encoding.UTF8);
        string str = sr.ReadToEnd();
        // The reader is closed before writing, so path_out may equal path_in.
        sr.Close();

        // Replacements run in the dictionary's enumeration order, so a later key can also match
        // text inserted by an earlier value.
        foreach (KeyValuePair<string, string> kvp in dic)
        {
            str = str.Replace(kvp.Key, kvp.Value);
        }

        sw = new StreamWriter(path_out, false, Encoding.UTF8);
        sw.Write(str);
        sw.Close();
    }
}
