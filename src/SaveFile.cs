using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// The saved games on disk, one file each under the persistent data folder, in the format of
/// SaveData. SaveData.Init must have run first.
/// </summary>
public class SaveFile
{
    public const string SaveFolder = "saves";
    public const string Extension = ".sav";
    private const string SearchPattern = "*.sav";

    private static SaveFile instance;

    public static SaveFile Get()
    {
        if (instance == null)
        {
            instance = new SaveFile();
        }
        return instance;
    }

    /// <summary>
    /// The folder is created on first use.
    /// </summary>
    private static DirectoryInfo GetDirectory()
    {
        var directory = new DirectoryInfo(Path.Combine(Application.persistentDataPath, SaveFolder));
        if (!directory.Exists)
        {
            directory.Create();
        }
        return directory;
    }

    /// <summary>
    /// Headers of every save whose header can be read, newest first; each knows its file.
    /// </summary>
    public List<SaveData.Header> GetAll()
    {
        var headers = new List<SaveData.Header>();
        foreach (var file in GetDirectory().GetFiles(SearchPattern, SearchOption.TopDirectoryOnly))
        {
            var header = LoadHeader(file.FullName);
            if (header != null)
            {
                headers.Add(header);
            }
        }
        headers.Sort((a, b) => b.date.CompareTo(a.date));
        return headers;
    }

    public bool IsAnyAvailable()
    {
        return GetAll().Exists(header => SaveData.Support(header) == SaveData.SupportResult.Supported);
    }

    /// <summary>
    /// Returns null, after a warning, when the file is missing or its header can't be read.
    /// </summary>
    public SaveData.Header LoadHeader(string path)
    {
        try
        {
            using (var stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return ReadHeader(stream, path);
            }
        }
        catch (Exception e)
        {
            Debug.LogWarningFormat("{0} is no save that can be read: {1}", path, e.Message);
        }
        return null;
    }

    /// <summary>
    /// Loads the save at context.savePath into the scene's systems. Objects that the systems hold
    /// are made by the types' factories, which read the context.
    /// </summary>
    public SaveData.SupportResult Load(SaveDataContext context)
    {
        try
        {
            using (var stream = File.Open(context.savePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                var support = SaveData.Support(ReadHeader(stream, context.savePath));
                if (support != SaveData.SupportResult.Supported)
                {
                    return support;
                }
                // The body is read from where the length-prefixed header ended.
                SaveData.Model.Deserialize(stream, SaveData.Body.FromScene(context), typeof(SaveData.Body),
                    new SerializationContext { Context = context });
            }
        }
        catch (Exception e)
        {
            Debug.LogWarningFormat("{0} can't be loaded: {1}", context.savePath, e.Message);
            return SaveData.SupportResult.Unreadable;
        }
        return SaveData.SupportResult.Supported;
    }

    /// <summary>
    /// Saves the running game to context.savePath, or to a new file named after the current time
    /// when the game has none yet, which then becomes the game's path. The whole save runs in the
    /// first step, and the file is written only once the save is complete, so a failed save leaves
    /// the previous one as it was.
    /// </summary>
    public IEnumerator SaveCurrentGame(SaveDataContext context, Future<bool>.Owner result)
    {
        var path = string.IsNullOrEmpty(context.savePath)
            ? Path.Combine(GetDirectory().FullName, DateTime.Now.ToString("yyyyMMddHHmmss") + Extension)
            : context.savePath;
        try
        {
            var header = new SaveData.Header
            {
                major = SaveData.Major,
                minor = SaveData.Minor,
                date = DateTime.Now.ToBinary(),
                name = context.name.ValueOr(string.Empty)
            };
            using (var stream = new MemoryStream())
            {
                SaveData.Model.SerializeWithLengthPrefix(stream, header, typeof(SaveData.Header), PrefixStyle.Base128, 1);
                SaveData.Model.Serialize(stream, SaveData.Body.FromScene(context));
                File.WriteAllBytes(path, stream.ToArray());
            }
            context.savePath = path;
            result.SetValue(true);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            result.SetValue(false);
        }
        yield break;
    }

    /// <summary>
    /// Logs instead of throwing when the file can't be deleted; a missing file is no error.
    /// </summary>
    public void Delete(string path)
    {
        try
        {
            File.Delete(path);
        }
        catch (IOException e)
        {
            Debug.LogErrorFormat("Error when deleting save - {0}", e);
        }
        catch (UnauthorizedAccessException e)
        {
            Debug.LogErrorFormat("Error when deleting save - {0}", e);
        }
    }

    private static SaveData.Header ReadHeader(Stream stream, string path)
    {
        var header = (SaveData.Header)SaveData.Model.DeserializeWithLengthPrefix(stream, null, typeof(SaveData.Header), PrefixStyle.Base128, 1);
        if (header != null)
        {
            header.fullPath = path;
        }
        return header;
    }
}
