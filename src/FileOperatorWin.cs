/*
 * Stores and reads JSON text as files named after the caller's key with ".json" appended, under
 * Application.persistentDataPath, implementing the FileOperatorBase save, load, delete and
 * existence checks. Every public method routes its name through GetFilePath, so callers pass bare
 * names without folder or extension.
 */
using UnityEngine;
using System.IO;

public class FileOperatorWin : FileOperatorBase
{
    public override bool CheckFileExists(string fileName)
    {
        string filePath = GetFilePath(fileName);

        return File.Exists(filePath);
    }

    public override void Delete(string fileName)
    {
        string filePath = GetFilePath(fileName);
        // Deleting a name that has no file does nothing and throws nothing.
        if (File.Exists(filePath))
        {
            File.Delete(filePath);
        }
    }

    public override string Load(string fileName)
    {
        string filePath = GetFilePath(fileName);
        string outputJson = null;

        if (File.Exists(filePath))
        {
            using (var reader = new StreamReader(filePath))
            {
                outputJson = reader.ReadToEnd();
            }
        }
        else
        {
            Debug.Log($"FileOperatorWin::Load() - No file");
            // A missing file gives null, which callers must treat as "no save" rather than as
            // empty text.
            return null;
        }

        return outputJson;
    }

    public override void Save(string fileName, string json)
    {
        // The false flag means overwrite, not append, so each save replaces the whole file and
        // creates it if absent.
        using (var writer = new StreamWriter(GetFilePath(fileName), false))
        {
            writer.Write(json);
        }
    }

    // Combine fileName with file path.
    private string GetFilePath(string fileName)
    {
        return Path.Combine(Application.persistentDataPath, fileName + ".json");
    }
}
