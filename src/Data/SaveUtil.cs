using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Save files in the persistent data folder: {"data": the SaveObject's JSON, "hash": its SHA-256
/// in hex}. A file that is not such JSON is invalid; one whose data no longer matches its hash
/// fails validation.
/// </summary>
public static class SaveUtil
{
    public class LoadError
    {
        public enum ErrorType { InvalidFileError, NoFileFoundError, ValidationError }
        public ErrorType type;
    }

    [Serializable]
    public class SaveFile
    {
        public string data;
        public string hash;
    }

    public static void Save(string file, SaveObject so)
    {
        var data = JsonUtility.ToJson(so);
        var contents = JsonUtility.ToJson(new SaveFile { data = data, hash = Hash(data) });
        File.WriteAllText(GetPath(file), contents, Encoding.UTF8);
    }

    public static void Load(string file, Action<SaveObject> onSuccess, Action<LoadError> onError)
    {
        var path = GetPath(file);
        if (!File.Exists(path))
        {
            onError(new LoadError { type = LoadError.ErrorType.NoFileFoundError });
            return;
        }

        SaveFile saveFile = null;
        SaveObject so = null;
        try
        {
            saveFile = JsonUtility.FromJson<SaveFile>(File.ReadAllText(path, Encoding.UTF8));
            if (saveFile != null && saveFile.data != null && saveFile.hash == Hash(saveFile.data))
            {
                so = JsonUtility.FromJson<SaveObject>(saveFile.data);
            }
        }
        catch (Exception)
        {
            saveFile = null;
        }

        if (saveFile == null || saveFile.data == null || saveFile.hash == null)
        {
            onError(new LoadError { type = LoadError.ErrorType.InvalidFileError });
        }
        else if (so == null)
        {
            onError(new LoadError { type = LoadError.ErrorType.ValidationError });
        }
        else
        {
            onSuccess(so);
        }
    }

    public static bool HasSaveFile(string file)
    {
        return File.Exists(GetPath(file));
    }

    /// <summary>Copies the file to file.bak beside it; nothing happens without the file.</summary>
    public static void Backup(string file)
    {
        var path = GetPath(file);
        if (File.Exists(path))
        {
            File.Copy(path, path + ".bak", true);
        }
    }

    public static string GetPersistentDataPath()
    {
        return Application.persistentDataPath;
    }

    /// <summary>UTC ticks, so a timestamp gives back the same DateTime.</summary>
    public static long GetTimestamp(DateTime dateTime)
    {
        return dateTime.ToUniversalTime().Ticks;
    }

    public static DateTime GetDateTime(long timestamp)
    {
        return new DateTime(timestamp, DateTimeKind.Utc).ToLocalTime();
    }

    static string GetPath(string file)
    {
        return Path.Combine(GetPersistentDataPath(), file);
    }

    static string Hash(string data)
    {
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(data))).ToLowerInvariant();
    }
}
