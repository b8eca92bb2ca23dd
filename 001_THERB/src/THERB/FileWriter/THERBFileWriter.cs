/*
 * Declares IWriter, which writes an object to a path and returns a string.
 */
using System;
using System.Text.Json;

namespace THERB.FileWriter
{
    public interface IWriter
    {
        string WriteToFile(Object data, string filePath);
    }
}
